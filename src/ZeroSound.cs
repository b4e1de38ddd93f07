/*
 * A holder that pairs an XACT Cue with the AudioEmitter describing where the sound comes from;
 * both can be replaced through properties, and the class neither plays nor positions the sound.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;


namespace ZeroGame
{
    class ZeroSound
    {
      
        private AudioEmitter emitter;
        private Cue cue;
        public ZeroSound (Cue cue, AudioEmitter emitter)
        {
            this.cue = cue;
            this.emitter = emitter;
        }
        public Cue Cue
        {
            get { return cue; }
            set { cue = value; }
        }
        public AudioEmitter Emitter
        {
            get { return emitter; }
            set { emitter = value; }
        }
    }
}
