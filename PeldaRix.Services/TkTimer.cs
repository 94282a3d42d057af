/*
 * Wraps a System.Threading.Timer that starts on construction and, once disposed, stops forwarding
 * ticks to the callback.
 */
using System;
using System.Threading;

namespace PeldaRix.Services
{
    public sealed class TkTimer : IDisposable
    {
        #region Internal Fields

        private Timer _timer;
        private readonly TimerCallback _callback;
        private bool _isRunning = true;

        #endregion

        #region Constructors

        public TkTimer(TimerCallback callback, object state, int dueTime, int period)
        {
            _callback = callback;
            _timer = new Timer(TimerCallbackHandler, state, dueTime, period);
        }

        #endregion

        #region Event Handlers

        private void TimerCallbackHandler(object timerState)
        {
            // Ticks already queued on the thread pool when Dispose runs can still arrive, and this
            // flag makes them return without calling the callback.
            if (!_isRunning)
                return;

            _callback(timerState);
        }
        #endregion

        #region Public Members

        public void Dispose()
        {
            // Repeated Dispose calls return here, so the inner timer is disposed only once.
            if (!_isRunning)
                return;

            _isRunning = false;
            if (_timer != null)
                _timer.Dispose();
        }

        #endregion
    }
}
