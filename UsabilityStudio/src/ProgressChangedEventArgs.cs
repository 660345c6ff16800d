/*
 * Event arguments carrying one integer, stored unchanged in a public field.
 */
using System;

namespace UsabilityStudio
{
    public class ProgressChangedEventArgs : EventArgs
    {
        public int objectValue;
        public ProgressChangedEventArgs(int _value)
        {
            objectValue = _value;
        }
    }
}
