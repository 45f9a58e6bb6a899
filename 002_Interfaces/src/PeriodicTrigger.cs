/*
 * Adds up Unity time between CheckTrigger calls and fires its command whenever the total reaches
 * the interval, then starts over from zero.
 */
using UnityEngine;

public class PeriodicTrigger : SequenceTrigger {
    private float _interval;
    private float _time;
    private float _timeStamp;

    public PeriodicTrigger(Command triggerCommand, float interval, bool reset) : base(triggerCommand, reset) {
        _interval = interval;
    }

    public void CheckTrigger()
    {
        // A zero timestamp marks the first call, making its delta 0; with interval 2 and calls at
        // 1.0, 2.0 and 3.1, it fires at 3.1.
        if(_timeStamp == 0)
            _timeStamp = Time.time;

        _time += Time.time - _timeStamp;
        _timeStamp = Time.time;

        if (_time >= _interval) {
            _time = 0;
            OnTrigger();
        }        
    }

    public override void Reset() {
        base.Reset();
        this._time = 0;
        this._timeStamp = 0;
    }
}
