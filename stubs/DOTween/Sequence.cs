// Small working replacement for DOTween: Sequence, a tween that runs other tweens on a timeline.
// A nested tween reads its start values when its place (plus its own delay) is reached, keeps them
// over loops and restarts, and calls its OnComplete each time its end is passed.
using System.Collections.Generic;

namespace DG.Tweening
{
    public sealed class Sequence : Tween
    {
        struct Item
        {
            public float Start;
            public Tween Tween;
        }

        readonly List<Item> _Items = new List<Item>();
        float _Duration;
        float _LastStart;

        internal Sequence()
        {
            DG.Tweening.Core.TweenUpdater.Add(this);
        }

        /// <summary>Adds the tween at the end of the sequence.</summary>
        public Sequence Append(Tween t)
        {
            return Insert(_Duration, t);
        }

        /// <summary>Adds the tween at the same time as the one added last.</summary>
        public Sequence Join(Tween t)
        {
            return Insert(_LastStart, t);
        }

        /// <summary>Adds the tween at the given time.</summary>
        public Sequence Insert(float atPosition, Tween t)
        {
            if (t == null || !t.isActive || t.sequence != null) return this;
            DG.Tweening.Core.TweenUpdater.Remove(t);
            t.sequence = this;
            _Items.Add(new Item { Start = atPosition, Tween = t });
            _LastStart = atPosition;
            if (atPosition + t.FullDuration > _Duration) _Duration = atPosition + t.FullDuration;
            return this;
        }

        internal override float Duration
        {
            get { return _Duration; }
        }

        internal override bool TargetDestroyed
        {
            get
            {
                if (_Items.Count == 0) return false;
                foreach (Item item in _Items)
                {
                    if (!item.Tween.TargetDestroyed) return false;
                }
                return true;
            }
        }

        internal override void Startup() { }

        internal override void Render(float t)
        {
            for (int i = 0; i < _Items.Count && isActive; i++)
            {
                Tween tween = _Items[i].Tween;
                // A nested tween whose target is gone is skipped quietly.
                if (!tween.isActive || tween.TargetDestroyed) continue;
                // At the sequence's end every nested tween reaches its own end, whatever the rounding.
                float local = t - _Items[i].Start;
                tween.Goto(t >= _Duration ? System.Math.Max(local, tween.FullDuration) : local);
            }
        }

        internal override void OnLoopRestart()
        {
            foreach (Item item in _Items) item.Tween.Rewind(0f);
        }

        internal override void Rewind(float position)
        {
            base.Rewind(position);
            OnLoopRestart();
        }

        internal override void KillTween()
        {
            base.KillTween();
            foreach (Item item in _Items) item.Tween.KillTween();
        }
    }
}
