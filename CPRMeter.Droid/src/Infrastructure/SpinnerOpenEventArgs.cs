/*
 * Event data recording whether a spinner was opened, fixed at construction.
 */
using System;

namespace CPRMeter.Droid.Infrastructure
{
    public class SpinnerOpenEventArgs : EventArgs
    {
        public bool IsOpened { get; }

        public SpinnerOpenEventArgs(bool isOpened)
        {
            IsOpened = isOpened;
        }
    }
}
