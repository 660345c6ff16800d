/*
 * Records one mouse action with its position and step number. The timestamp comes from
 * Environment.TickCount when the full constructor runs. The parameterless constructor leaves every
 * field at its default, to be filled through setters or CopyFrom.
 */
using System;
using System.Windows.Input;

namespace UsabilityStudio.Data_Classes
{
    public class TimedMouseAction
    {
        public int x { set; get; }
        public int y { set; get; }
        public MouseAction Action { set; get; }
        public long Timestamp { set; get; }
        public int Step { set; get; }

        public TimedMouseAction()
        {

        }
        public TimedMouseAction(int _posX, int _posY, int _step ,  MouseAction _action)
        {
            Timestamp = Environment.TickCount;
            x = _posX;
            y = _posY;
            Action = _action;
            Step = _step;
        }
        public bool compare(TimedMouseAction mouse)
        {
            // Position and Step are ignored, so two records match whenever their timestamp and
            // action agree.
            return (Timestamp == mouse.Timestamp && Action == mouse.Action);
        }
        public bool compare(MouseAction _action)
        {
            // True only if this record's timestamp equals the tick count at the very moment of the
            // call.
            return (Timestamp == Environment.TickCount && Action == _action);
        }
        public void CopyFrom(TimedMouseAction mouse)
        {
            x = mouse.x;
            y = mouse.y;
            Action = mouse.Action;
            Timestamp = mouse.Timestamp;
            Step = mouse.Step;
        }
    }
}
