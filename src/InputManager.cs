#region File Description
//-----------------------------------------------------------------------------
// InputManager.cs
//-----------------------------------------------------------------------------
#endregion

#region Using Statements
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Input;
#endregion

namespace ZeroGame
{
    /// <summary>
    /// Singleton GameComponent that manages input
    /// </summary>
    public sealed class InputManager : GameComponent
    {
        #region Static Variables
        /// <summary>
        /// The one instance the constructor allows. The static Active property reads and writes its
        /// field, so an InputManager must be constructed before Active is used.
        /// </summary>
        static InputManager singleton = null;
        #endregion

        #region Fields
        /// <summary>
        /// Gates all event raising in Update. While false, no handler is called, but base.Update
        /// still runs each frame.
        /// </summary>
        bool active;

        /// <summary>
        /// Each Control pairs a key with a mouse button, and Keys.None or MouseButtons.None leaves
        /// that side unbound. menuSelect and shoot share the left button, so one click can raise
        /// both MenuSelectEvent and ShootEvent in the same frame.
        /// </summary>
        Control menuSelect;
        Control menuBack;
        Control moveForward;
        Control moveBack;
        Control moveLeft;
        Control moveRight;
        Control jump;
        Control showSkins;
        Control changeView;
        Control altMoveForward;
        Control altMoveBack;
        Control altMoveLeft;
        Control altMoveRight;
        Control shoot;
        Control chat;
        Control reload;
        Control weapon1;
        Control weapon2;
        Control weapon3;
        Control changeLoadout;
        Control scope;
        Control toggle;
        #endregion

        #region Events
        /// <summary>
        /// The events are static, so subscribers need no reference to the instance. Each call
        /// carries one number in InputEventArgs: 1 for a trigger, +1 or -1 for a direction, 1 to 3
        /// for a weapon slot, the mouse delta for looking, and total game milliseconds for
        /// shooting.
        /// </summary>
        public static event EventHandler<InputEventArgs> MenuSelectEvent;
        public static event EventHandler<InputEventArgs> MenuBackEvent;
        public static event EventHandler<InputEventArgs> MoveEvent;
        public static event EventHandler<InputEventArgs> StrafeEvent;
        public static event EventHandler<InputEventArgs> AltMoveEvent;
        public static event EventHandler<InputEventArgs> AltStrafeEvent;
        public static event EventHandler<InputEventArgs> JumpEvent;
        public static event EventHandler<InputEventArgs> LookXEvent;
        public static event EventHandler<InputEventArgs> LookYEvent;
        public static event EventHandler<InputEventArgs> ChangeViewEvent;
        public static event EventHandler<InputEventArgs> ShowSkinsEvent;
        public static event EventHandler<InputEventArgs> ShootEvent;
        public static event EventHandler<InputEventArgs> ContinuousShootEvent;
        public static event EventHandler<InputEventArgs> ChatEvent;
        public static event EventHandler<InputEventArgs> ChangeLoadoutEvent;
        public static event EventHandler<InputEventArgs> WeaponChangeEvent;
        public static event EventHandler<InputEventArgs> ReloadEvent;
        public static event EventHandler<InputEventArgs> ScopeEvent;
        public static event EventHandler<InputEventArgs> MovementToggleEvent;
        #endregion

        #region Properties
        /// <summary>
        /// Sets or reads the flag on the singleton, which pauses or resumes all input events at
        /// once.
        /// </summary>
        public static bool Active
        {
            set { singleton.active = value; }
            get { return singleton.active; }
        }
        #endregion

        #region Constructor
        /// <summary>
        /// Throws SingletonException on a second construction, so only one InputManager can exist.
        /// The instance adds itself to game.Components, so the caller does not add it again.
        /// </summary>
        public InputManager(Game game)
            : base(game)
        {
            if (singleton != null)
                throw new SingletonException(GetType());
            singleton = this;

            active = true;
            menuSelect = new Control(Keys.None, MouseButtons.Left);
			menuBack = new Control(Keys.Escape, MouseButtons.None);
            moveForward = new Control(Keys.W, MouseButtons.None);
            moveBack = new Control(Keys.S, MouseButtons.None);
            moveLeft = new Control(Keys.A, MouseButtons.None);
            moveRight = new Control(Keys.D, MouseButtons.None);
            jump = new Control(Keys.Space, MouseButtons.None);
            changeView = new Control(Keys.V, MouseButtons.None);
            showSkins = new Control(Keys.C, MouseButtons.None);
            shoot = new Control(Keys.None, MouseButtons.Left);
            chat = new Control(Keys.T, MouseButtons.None);
            reload = new Control(Keys.R, MouseButtons.None);
            weapon1 = new Control(Keys.D1, MouseButtons.None);
            weapon2 = new Control(Keys.D2, MouseButtons.None);
            weapon3 = new Control(Keys.D3, MouseButtons.None);
            changeLoadout = new Control(Keys.Back, MouseButtons.None);
            scope = new Control(Keys.None, MouseButtons.Right);
            toggle = new Control(Keys.E, MouseButtons.None);

            altMoveForward = new Control(Keys.Up, MouseButtons.None);
            altMoveBack = new Control(Keys.Down, MouseButtons.None);
            altMoveLeft = new Control(Keys.Left, MouseButtons.None);
            altMoveRight = new Control(Keys.Right, MouseButtons.None);

            // XNA sorts updating components by ascending UpdateOrder. -1 runs this before
            // components left at the default of 0, so they see this frame's input events in their
            // own Update.
            this.UpdateOrder = -1;

            game.Components.Add(this);
        }
        #endregion

        /// <summary>
        /// Set only on the frame the shoot control is first pressed, then kept for the whole hold.
        /// A press that starts while the local player is dead blocks both shoot events until the
        /// button is released and pressed again, even if the player respawns mid-hold.
        /// </summary>
        bool dontShoot = false;

        public override void Update(GameTime gameTime)
        {
            if (active)
            {
                if(MenuSelectEvent!=null && menuSelect.JustPressed)
                    MenuSelectEvent(this, new InputEventArgs(1));

                if (MenuBackEvent != null && menuBack.JustPressed)
                    MenuBackEvent(this, new InputEventArgs(1));

                // The raw mouse delta is passed through. Frames with no movement on an axis raise
                // nothing for that axis.
                if (LookXEvent != null && LocalInput.MouseDelta.X != 0)
                    LookXEvent(this, new InputEventArgs(LocalInput.MouseDelta.X));

                if(LookYEvent!=null && LocalInput.MouseDelta.Y!=0)
                    LookYEvent(this, new InputEventArgs(LocalInput.MouseDelta.Y));

                // The check runs before the shoot events below, so the first frame of a press
                // already uses the fresh value.
                if (shoot.JustPressed)
                    dontShoot = PlayerManager.LocalPlayerDead;

                if (ShootEvent != null && !dontShoot && shoot.JustPressed)
                    ShootEvent(this, new InputEventArgs((float)gameTime.TotalGameTime.TotalMilliseconds));

                // ShootEvent fires on the first frame of a press and ContinuousShootEvent on each
                // later frame of the hold, so they never fire in the same frame. Holding for three
                // frames gives one ShootEvent, then two ContinuousShootEvents.
                if (ContinuousShootEvent != null && !dontShoot && shoot.Pressed && !shoot.JustPressed)
                    ContinuousShootEvent(this, new InputEventArgs((float)gameTime.TotalGameTime.TotalMilliseconds));

                if (ChangeViewEvent != null && changeView.JustPressed)
                    ChangeViewEvent(this, new InputEventArgs(1));

                if (ShowSkinsEvent != null && showSkins.JustPressed)
                    ShowSkinsEvent(this, new InputEventArgs(1));

                // Movement uses Pressed, so it fires every frame the key is held. Holding W and S
                // together raises +1 and then -1 in one frame, which cancels if the handler adds
                // them up.
                if (MoveEvent != null && moveForward.Pressed)
                    MoveEvent(this, new InputEventArgs(1));
                if (MoveEvent != null && moveBack.Pressed)
                    MoveEvent(this, new InputEventArgs(-1));

                if (StrafeEvent != null && moveLeft.Pressed)
                    StrafeEvent(this, new InputEventArgs(-1));
                if (StrafeEvent != null && moveRight.Pressed)
                    StrafeEvent(this, new InputEventArgs(1));

                if (JumpEvent != null && jump.JustPressed)
                    JumpEvent(this, new InputEventArgs(1));

                if (ChatEvent != null && chat.JustPressed)
                    ChatEvent(this, new InputEventArgs(1));

                if (MovementToggleEvent != null && toggle.JustPressed)
                    MovementToggleEvent(this, new InputEventArgs(1));

                // The arrow-key set raises separate events, so a subscriber can treat it
                // differently from WASD.
                if (AltMoveEvent != null && altMoveForward.Pressed)
                    AltMoveEvent(this, new InputEventArgs(1));
                if (AltMoveEvent != null && altMoveBack.Pressed)
                    AltMoveEvent(this, new InputEventArgs(-1));

                if (AltStrafeEvent != null && altMoveLeft.Pressed)
                    AltStrafeEvent(this, new InputEventArgs(-1));
                if (AltStrafeEvent != null && altMoveRight.Pressed)
                    AltStrafeEvent(this, new InputEventArgs(1));

                // Uses Pressed, so it fires every held frame. With 1 and 3 both held, it raises 1
                // then 3, so the last value a handler sees is the highest slot.
                if (WeaponChangeEvent != null && weapon1.Pressed)
                    WeaponChangeEvent(this, new InputEventArgs(1));
                if (WeaponChangeEvent != null && weapon2.Pressed)
                    WeaponChangeEvent(this, new InputEventArgs(2));
                if (WeaponChangeEvent != null && weapon3.Pressed)
                    WeaponChangeEvent(this, new InputEventArgs(3));

                // Like movement, this repeats each frame the key is held, not once per press.
                if (ReloadEvent != null && reload.Pressed)
                    ReloadEvent(this, new InputEventArgs(1));

                if (ChangeLoadoutEvent != null && changeLoadout.JustPressed)
                    ChangeLoadoutEvent(this, new InputEventArgs(1));

                if (ScopeEvent != null && scope.JustPressed)
                    ScopeEvent(this, new InputEventArgs(1));
            }
           

            // Runs whether or not input is active.
            base.Update(gameTime);
        }
    }
}
