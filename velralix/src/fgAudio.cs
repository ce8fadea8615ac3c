/*
 * Loads a sound effect through the game's content manager on each play, creates a new instance of
 * it and keeps that instance in a list. Update disposes of the instances that have stopped and
 * drops them from the list. Get returns the most recently constructed object. MusicVolume and
 * IsSongActive pass straight through to MediaPlayer.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Media;

namespace velralix
{
    /// <summary>
    /// Plays the game's sounds by asset name, scaled by the sound volume, and sets the music volume.
    /// </summary>
    public class fgAudio : fgLib
    {
        /// <summary>
        /// Stays null until the constructor has run.
        /// </summary>
        static fgAudio _this;
        public static fgAudio Get { get { return _this; } }

        float _sound_volume = 1f;
        List<SoundEffectInstance> _playing = new List<SoundEffectInstance>();

        public fgAudio(int uo)
            : base(uo)
        {
            _this = this;
        }

        public float SoundVolume { get { return _sound_volume; } set { _sound_volume = value; } }
        public float MusicVolume { get { return MediaPlayer.Volume; } set { MediaPlayer.Volume = value; } }
        public bool IsSongActive { get { return MediaPlayer.State == MediaState.Playing; } }

        public SoundEffectInstance PlaySound(string rsc, float volume, float pitch, float pan, bool loop)
        {
            SoundEffectInstance instance = fgGame.Get.Content.Load<SoundEffect>(rsc).CreateInstance();
            // For example, volume 0.8 with SoundVolume 0.5 gives 0.4, and 1.5 with SoundVolume 1
            // is clamped to 1. Sounds already playing keep their volume when SoundVolume changes.
            instance.Volume = MathHelper.Clamp(volume * _sound_volume, 0f, 1f);
            instance.Pitch = pitch;
            instance.Pan = pan;
            instance.IsLooped = loop;
            instance.Play();
            _playing.Add(instance);
            return instance;
        }

        /// <summary>
        /// Gives back the voices of the sounds that have finished.
        /// </summary>
        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);
            // Walks backwards so that RemoveAt never shifts an entry that has not been checked
            // yet.
            for (int i = _playing.Count - 1; i >= 0; --i)
            {
                if (_playing[i].State == SoundState.Stopped)
                {
                    // The instance returned by PlaySound is disposed here, so callers must not use
                    // it once it has stopped.
                    _playing[i].Dispose();
                    _playing.RemoveAt(i);
                }
            }
        }
    }
}
