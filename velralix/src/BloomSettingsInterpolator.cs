/*
 * Runs a timed sequence of bloom settings on one BloomComponent. SetComponent must come first,
 * because Start snapshots that component's current settings as the starting point. Each Refresh
 * then advances the clock and blends between neighbouring keyframes. Key times are absolute
 * seconds since Start and pair by index with the settings list.
 */
using System.Collections.Generic;

namespace velralix
{
    // In order to get smooth bloom setting transitions
    public class BloomSettingsInterpolator
    {
        // external interface
        private List<BloomSettings> _list_settings = null;
        private List<float> _list_times = null;

        // internal
        private BloomSettings _initial_settings = null;
        private BloomComponent _bloom_component = null;
        private float _cur_time = 0;

        public void SetComponent( BloomComponent bc ) { _bloom_component = bc; }
        public void Start( List<BloomSettings> lbs, List<float> lt )
        {
            _list_settings = lbs;
            _list_times = lt;
            _cur_time = 0;
            _initial_settings = _bloom_component.Settings.Copy();
        }

        public void Refresh( float delta_time )
        {
            _cur_time += delta_time;

            if ( _list_settings != null )
            {
                // first find where in the list of setting we are,
                int i = 0;
                for ( ; i < _list_times.Count; ++i )
                {
                    // The first key time still ahead of the clock picks the segment. With times
                    // {1, 3} at 2 s, i = 1 and t = (2 - 1) / (3 - 1) = 0.5 between settings 0 and
                    // 1. With i = 0 the blend starts from the Start snapshot instead.
                    if ( _cur_time < _list_times[ i ] )
                    {
                        // get factor between this setting and the previous
                        float t = ( i == 0 ) ? _cur_time / _list_times[ i ] : ( _cur_time - _list_times[ i - 1 ] ) / ( _list_times[ i ] - _list_times[ i - 1 ] );
                        _bloom_component.Settings = BloomSettings.Interpolate( t, ( i == 0 ) ? _initial_settings : _list_settings[ i - 1 ], _list_settings[ i ] );
                        break;
                    }
                }

                // if settings are finished, reset the member
                if ( i == _list_times.Count )
                {
                    // Once the clock passes the last key time, the final setting is applied
                    // directly. The lists given to Start are then cleared, which also empties the
                    // caller's lists.
                    _bloom_component.Settings = _list_settings[ _list_settings.Count - 1 ];
                    _list_settings.Clear();
                    _list_times.Clear();
                    _list_settings = null;
                    _list_times = null;
                }
            }
        }
    };
}
