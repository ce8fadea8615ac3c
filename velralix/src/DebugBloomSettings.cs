/*
 * Lets a developer tune the selected bloom preset live from the numeric keypad. Six static
 * DebugBloomSetting entries, shared by every instance, each pair a value with a decrease key and
 * an increase key. Update nudges the values whose keys are down and writes them into the selected
 * preset. It then cycles the preset with Divide and Multiply, reloads the entries from the preset
 * and hands the preset to the global BloomComponent. Entries 0 to 5 must stay in the same order in
 * the array, in Update's switch and in _UpdateSettings.
 */
using Microsoft.Xna.Framework.Input;

namespace velralix
{
    public class DebugBloomSettings
    {
        /// <summary>
        /// Number of entries Update walks; it matches the six elements of DebugSettings.
        /// </summary>
        public static int NB_SETTINGS = 6;

        public class DebugBloomSetting
        {
            public string Name = null;
            public Keys PrevKey;
            public Keys NextKey;
            public float Step;
            public float Value;

            public DebugBloomSetting( string name, Keys prev, Keys next, float step, float default_value )
            {
                Name = name;
                PrevKey = prev;
                NextKey = next;
                Step = step;
                Value = default_value;
            }
        };

        /// <summary>
        /// Starting values are read from preset 0, whatever preset the instance is built with.
        /// </summary>
        public static DebugBloomSetting[] DebugSettings = new DebugBloomSetting[]
        {
            new DebugBloomSetting( "Threshold", Keys.NumPad1, Keys.NumPad2, 0.05f, velralix.BloomSettings.PresetSettings[ 0 ].BloomThreshold ),
            new DebugBloomSetting( "Blur", Keys.NumPad3, Keys.NumPad4, 1f, velralix.BloomSettings.PresetSettings[ 0 ].BlurAmount ),
            new DebugBloomSetting( "BloomIntensity", Keys.NumPad5, Keys.NumPad6, 0.25f, velralix.BloomSettings.PresetSettings[ 0 ].BloomIntensity ),
            new DebugBloomSetting( "BaseIntensity", Keys.NumPad7, Keys.NumPad8, 0.1f, velralix.BloomSettings.PresetSettings[ 0 ].BaseIntensity ),
            new DebugBloomSetting( "BloomSaturation", Keys.NumPad9, Keys.Add, 0.25f, velralix.BloomSettings.PresetSettings[ 0 ].BloomSaturation ),
            new DebugBloomSetting( "BaseSaturation", Keys.NumPad0, Keys.Delete, 0.25f, velralix.BloomSettings.PresetSettings[ 0 ].BaseSaturation )
        };

        public int Preset;
        /// <summary>
        /// Returns the preset object itself, since BloomSettings is a reference type, so the switch
        /// in Update changes that entry of PresetSettings in place.
        /// </summary>
        public BloomSettings BloomSettings { get { return velralix.BloomSettings.PresetSettings[ Preset ]; } }

        public DebugBloomSettings( int i_preset )
        {
            Preset = i_preset;
        }

        public void Update( float dt )
        {
            for ( int i = 0; i < NB_SETTINGS; ++i )
            {
                if ( fgInput.Get.IsKeyDown( DebugSettings[ i ].PrevKey ) )
                {
                    // Values move at three steps per second while a key is down. For example,
                    // Threshold with step 0.05 and dt 0.5 moves by 0.075.
                    DebugSettings[ i ].Value -= DebugSettings[ i ].Step * dt * 3;
                }
                if ( fgInput.Get.IsKeyDown( DebugSettings[ i ].NextKey ) )
                {
                    DebugSettings[ i ].Value += DebugSettings[ i ].Step * dt * 3;
                }

                switch ( i )
                {
                    case 0: BloomSettings.BloomThreshold = DebugSettings[ i ].Value; break;
                    case 1: BloomSettings.BlurAmount = DebugSettings[ i ].Value; break;
                    case 2: BloomSettings.BloomIntensity = DebugSettings[ i ].Value; break;
                    case 3: BloomSettings.BaseIntensity = DebugSettings[ i ].Value; break;
                    case 4: BloomSettings.BloomSaturation = DebugSettings[ i ].Value; break;
                    case 5: BloomSettings.BaseSaturation = DebugSettings[ i ].Value; break;
                    default: break;
                }
            }

            // bloom presets
            if ( fgInput.Get.IsKeyPressed( Keys.Divide ) )
            {
                // Steps back through the presets, wrapping from 0 to the last one; Multiply below
                // wraps forward from the last one to 0.
                --Preset;
                if ( Preset < 0 )
                    Preset = velralix.BloomSettings.PresetSettings.Length - 1;
            }
            if ( fgInput.Get.IsKeyPressed( Keys.Multiply ) )
            {
                ++Preset;
                if ( Preset >= velralix.BloomSettings.PresetSettings.Length )
                    Preset = 0;
            }

            // Runs after the preset change, so the entries show the newly selected preset's
            // values.
            _UpdateSettings();
        }

        private void _UpdateSettings()
        {
            for ( int i = 0; i < DebugSettings.Length; ++i )
            {
                DebugSettings[ 0 ].Value = BloomSettings.BloomThreshold;
                DebugSettings[ 1 ].Value = BloomSettings.BlurAmount;
                DebugSettings[ 2 ].Value = BloomSettings.BloomIntensity;
                DebugSettings[ 3 ].Value = BloomSettings.BaseIntensity;
                DebugSettings[ 4 ].Value = BloomSettings.BloomSaturation;
                DebugSettings[ 5 ].Value = BloomSettings.BaseSaturation;
            }
            // Pushes the selected preset to the global bloom component on every Update.
            BloomComponent.Get.Settings = BloomSettings;
        }
    };
}
