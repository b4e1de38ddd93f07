/*
 * Loads the XACT engine, wave bank and sound bank once, then serves static calls. PlayCue places a
 * cue in 3D against the shared listener and keeps it in instanceQueue. UpdateEngine runs each
 * frame: it moves the listener to the local player, re-applies 3D to live cues, drops stopped ones
 * and adds to the time total that Walk uses to pace footsteps.
 */
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;

namespace ZeroGame
{
    class SoundManager : GameComponent
    {
        static AudioEngine audioEngine;
        static SoundBank soundBank;
        static WaveBank waveBank;
        static AudioListener listener;
        static List<ZeroSound> instanceQueue;
        static int time;

        static int walkInterval = 200;

        static SoundManager singleton = null;

        public SoundManager(Game game)
            : base(game)
        {
            // A second construction throws, because all the state is static and would otherwise be
            // replaced.
            if (singleton != null)
            {
                throw new SingletonException(this.GetType());
            }
            singleton = this;

            audioEngine = new AudioEngine("Content/Sounds/SoundLibrary.xgs");
            waveBank = new WaveBank(audioEngine, "Content/Sounds/Sounds.xwb");
            soundBank = new SoundBank(audioEngine, "Content/Sounds/Sound Bank.xsb");

            instanceQueue = new List<ZeroSound>();

            listener = new AudioListener();

            game.Components.Add(this);
        }
        public static void PlayCue(string cue, Vector3 origin)
        {
            if (!PlayState.Loaded)
                return;
            Cue soundcue = soundBank.GetCue(cue);

            if (soundcue == null)
                return;

            AudioEmitter emitter = new AudioEmitter();
            emitter.Position = origin;
            // 3D settings are applied before Play so that the cue starts at its position.
            soundcue.Apply3D(listener, emitter);
            soundcue.Play();

            instanceQueue.Add(new ZeroSound(soundcue, emitter));
        }
        public static void Walk()
        {
            // This fires once the accumulated milliseconds reach walkInterval: at 190 it waits,
            // and at 200 or 215 it plays and resets.
            if (time >= walkInterval)
            {
                soundBank.PlayCue("Walk");
                NetworkManager.PlayNetworkSound("Walk", PlayerManager.LocalPlayer.Position);
                time = 0;
            }
        }

        public static void UpdateEngine(GameTime gameTime)
        {
            listener.Position = PlayerManager.LocalPlayer.Position;
            listener.Forward = PlayerManager.LocalPlayer.LookForward;
            listener.Up = PlayerManager.LocalPlayer.Up;

            time += gameTime.ElapsedGameTime.Milliseconds;
            
            // Stopped cues are gathered here and removed after the loop, so the list is not
            // changed while it is being indexed.
            List<ZeroSound> toRemove = new List<ZeroSound>();
            for (int index = 0; index < instanceQueue.Count; index++)
            {
                ZeroSound sound = instanceQueue[index];
                if (sound.Cue.IsStopped)
                {
                    toRemove.Add(sound);
                    continue;
                }
                sound.Cue.Apply3D(listener, sound.Emitter);
            }

            foreach (ZeroSound sound in toRemove)
            {
                instanceQueue.Remove(sound);
            }
        }
    }
}
