/*
 * Keeps a single stack of game states driven by the framework, with the top of the list as the
 * active state. Update runs states from the top down and stops after the first one that consumes
 * updates. Draw starts at the highest state that consumes drawing and works upward. The static
 * AddGameState and RemoveGameState deinitialize or reinitialize the state beneath when an
 * update-consuming state is pushed or removed.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace ZeroGame
{
    public sealed class GameStateManager : DrawableGameComponent
    {
        private static GameStateManager singleton = null;
        private List<GameState> gameStates;
        /// <summary>
        /// volatile so each read sees the latest write from any thread.
        /// </summary>
        private static volatile LoadingState currentLoadingState;
        
        public GameStateManager(Game game)
            : base(game)
        {
            // A second instance throws, because the static methods all act on this one.
            if(singleton != null)
            {
                throw new SingletonException(GetType());
            }
            singleton = this;

            gameStates = new List<GameState>();
            game.Components.Add(this);
          
        }

        protected override void LoadContent()
        {
            // Loads the states present when the component loads; states added later are loaded in
            // AddGameState.
            foreach (GameState gameState in gameStates)
            {
                gameState.LoadContent();
            }
            base.LoadContent();
        }

        protected override void UnloadContent()
        {
            foreach (GameState gameState in gameStates)
            {
                gameState.UnloadContent();
            }
            base.UnloadContent();
        }

        public override void Update(GameTime gameTime)
        {
            for (int i = gameStates.Count-1; i >= 0; i--)
            {
                gameStates[i].Update(gameTime);
                // The Count check covers a state that removes states during its own Update. With
                // [A,B,C] and C consuming updates, only C runs. If C removes itself, Count becomes
                // 2, the check fails and B runs too.
                if (i < gameStates.Count && gameStates[i].ConsumesUpdate)
                    break;
            }
            base.Update(gameTime);
        }

        public override void Draw(GameTime gameTime)
        {
            //find first state to draw
            int drawStart = gameStates.Count-1;
            // Moves down to the highest state with ConsumesDraw. If there is none, every state
            // is drawn from the bottom.
            for(;drawStart >= 0;drawStart--)
            {
                if (gameStates[drawStart].ConsumesDraw)
                    break;
                
            }
            if (drawStart < 0)
                drawStart = 0;
            //draw appropriate states
            for (; drawStart < gameStates.Count; drawStart++)
            {
                gameStates[drawStart].Draw(gameTime);
               
            }
            base.Draw(gameTime);
        }

        public static LoadingState CurrentLoadingState
        {
            get
            {
                return currentLoadingState;
            }
            set
            {
                currentLoadingState = value;
            }
        }

        #region Public GameState Management Methods

       
        public static void AddGameState(GameState gameState)
        {
            // Requires the manager to be constructed. Pushing an update-consuming state
            // deinitializes the old top first. The new state is loaded and initialized before it
            // joins the stack.
            if (gameState.ConsumesUpdate && singleton.gameStates.Count > 0)
            {
                singleton.gameStates[singleton.gameStates.Count - 1].Deinitialize(); //deinit top state
            }

            gameState.LoadContent();
            gameState.Initialize();

            singleton.gameStates.Add(gameState);

        }

        public static void RemoveGameState(GameState gameState)
        {
            singleton.gameStates.Remove(gameState);
            gameState.Deinitialize();
            gameState.UnloadContent();
            // Emptying the stack exits the game. Otherwise, if the removed state consumed updates,
            // the new top is initialized again.
            if (singleton.gameStates.Count == 0)
            {
                singleton.Game.Exit();
            }
            else if (gameState.ConsumesUpdate)
            {
                singleton.gameStates[singleton.gameStates.Count-1].Initialize();
            }
      
        }

        #endregion

    }
}
