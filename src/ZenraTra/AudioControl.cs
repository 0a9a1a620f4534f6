/*
 * Pauses the AudioListener whenever the app is paused, a call is active or the user has muted.
 * Each flag's setter recomputes the combined state. The component subscribes to CallStates call
 * changes in Awake and unsubscribes in OnDestroy. The flags are static, so every instance shares
 * them.
 */
using UnityEngine;
using Manifesto;

namespace ZenraTra
{
    [RequireComponent(typeof (DontDestroy))]
    sealed class AudioControl : MonoBehaviour
    {
        static bool _isPaused = false;
        static bool _isInCall = false;
        static bool _isMuted = false;

        public static bool IsPaused
        {
            get { return _isPaused; }
            private set
            {
                _isPaused = value;
                UpdateMute();   
            }
        }

        public static bool IsInCall
        {
            get { return _isInCall; }
            private set
            {
                _isInCall = value;
                UpdateMute();
            }
        }

        public static bool IsMuted
        {
            get { return _isMuted; }
            set
            {
                _isMuted = value;
                UpdateMute();
            }
        }
        
        static void UpdateMute()
        {
            // Any one flag pauses audio: unmuted, not paused but in a call still gives pause =
            // true.
            AudioListener.pause = _isPaused || _isInCall || _isMuted;
        }

        void Awake()
        {
            CallStates.OnCallStateChanged += OnCallStateChanged;
        }

        void OnDestroy()
        {
            CallStates.OnCallStateChanged -= OnCallStateChanged;
        }

        void OnApplicationPause(bool paused)
        {
            IsPaused = paused;
        }

        void OnCallStateChanged(CallState state)
        {
            // Any call state other than Idle counts as being in a call.
            IsInCall = (state != CallState.Idle);
        }
    }
}
