/*
 * Runs a single in-game console. The tilde key pushes or pops a console game state on
 * GameStateManager, and Escape only closes it. ParseCommand classifies the first word of a line as
 * a built-in command, a registered cvar or unknown, and reports the result through LogEvent.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace ZeroGame
{
	public sealed class GameConsole : GameComponent
	{
		static GameConsole singleton = null;

		enum Types
		{
			CVAR,
			COMMAND,
			UNKNOWN,
		}

		enum Commands
		{
			RUN,
			QUIT,
			RUNFILE,
			RESET,
		}

		static IList<string> cvars;

		public static event EventHandler<TextEventArgs> ConsoleEvent;
		public static event EventHandler<TextEventArgs> LogEvent;

		ConsoleState consoleState;
		bool consoleUp;

		public GameConsole(Game game) : base(game)
		{
			// A second instance throws, because the static members all point at the one instance.
			if(singleton != null)
				throw new SingletonException(this.GetType());
			
			singleton = this;
			consoleState = new ConsoleState(game);

			consoleUp = false;

			cvars = new List<string>();

			// Registers itself with the game, so callers only need to construct it.
			game.Components.Add(this);

		}
		public override void Update(GameTime gameTime)
		{
			if(LocalInput.KeyboardKeyJustPressed(Keys.OemTilde))
			{
				if(consoleUp)
				{
					GameStateManager.RemoveGameState(consoleState);
					consoleUp = false;
				}
				else
				{
					GameStateManager.AddGameState(consoleState);
					consoleUp = true;
				}
			}

			if(LocalInput.KeyboardKeyJustPressed(Keys.Escape))
			{
				if(consoleUp)
				{
					GameStateManager.RemoveGameState(consoleState);
					consoleUp = false;
				}
			}

			base.Update(gameTime);
		}

		public static void ParseCommand(string command)
		{
			// The command word ends at the first space, or spans the whole text if there is none:
			// "run a.cfg" gives "run", and "" gives "", which is reported as Unknown Command.
			int idx = command.IndexOf(' ');
			if(idx < 0)
			{
				idx = command.Length;
			}

			string c = command.Substring(0, idx);
			System.Diagnostics.Debug.WriteLine(c);
			switch(GetCommandType(c))
			{
				case Types.COMMAND:
					PrintText("Command");
					break;
				case Types.CVAR:
					PrintText("CVAR");
					break;
				default:
					PrintText("Unknown Command");
					break;
			}
		}

		public static void PrintText(string text)
		{
			// With no subscribers, the text is dropped.
			if(LogEvent != null)
			{
				LogEvent(singleton, new TextEventArgs(text));
			}
		}

		static Types GetCommandType(string command)
		{
			// Matching is case-insensitive for the built-in commands, but cvars must be stored in
			// upper case to match.
			command = command.ToUpper();

			if(command == "QUIT" ||
			command == "RESET" ||
			command == "RUN" ||
			command == "RUNFILE")
			{
				return Types.COMMAND;
			}
			else if (cvars.Contains(command))
			{
				return Types.CVAR;
			}
			else
			{
				return Types.UNKNOWN;
			}
		}
	}
}
