// Stand-in for Xamarin.Forms: Easing, Animation, AnimationExtensions and ViewExtensions. Nothing is drawn, so an
// animation does not tick: it ends at once with its final values and calls its finish callbacks. One that asks
// to repeat stays "running" (AnimationIsRunning) until it is aborted.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;

namespace Xamarin.Forms
{
    public class Easing
    {
        public static readonly Easing Linear = new Easing(x => x);
        public static readonly Easing CubicIn = new Easing(x => x * x * x);
        public static readonly Easing CubicOut = new Easing(x => Math.Pow(x - 1.0, 3.0) + 1.0);
        public static readonly Easing CubicInOut = new Easing(x => x < 0.5f ? Math.Pow(x * 2.0, 3.0) / 2.0 : (Math.Pow((x - 1) * 2.0, 3.0) + 2.0) / 2.0);

        readonly Func<double, double> easingFunc;

        public Easing(Func<double, double> easingFunc)
        {
            this.easingFunc = easingFunc ?? throw new ArgumentNullException(nameof(easingFunc));
        }

        public double Ease(double v)
        {
            return easingFunc(v);
        }

        public static implicit operator Easing(Func<double, double> func)
        {
            return new Easing(func);
        }
    }

    public interface IAnimatable
    {
        void BatchBegin();
        void BatchCommit();
    }

    public class Animation : IEnumerable
    {
        readonly List<(double BeginAt, double FinishAt, Animation Animation)> children = new List<(double, double, Animation)>();
        readonly Action<double> step;
        readonly double start;
        readonly double end;
        readonly Easing easing;
        readonly Action finished;

        public Animation()
        {
            start = 0;
            end = 1;
            easing = Easing.Linear;
        }

        public Animation(Action<double> callback, double start = 0.0f, double end = 1.0f, Easing easing = null, Action finished = null)
        {
            step = callback;
            this.start = start;
            this.end = end;
            this.easing = easing ?? Easing.Linear;
            this.finished = finished;
        }

        public void Add(double beginAt, double finishAt, Animation animation)
        {
            if (beginAt < 0 || beginAt > 1)
                throw new ArgumentOutOfRangeException(nameof(beginAt));
            if (finishAt < 0 || finishAt > 1)
                throw new ArgumentOutOfRangeException(nameof(finishAt));
            if (finishAt <= beginAt)
                throw new ArgumentException("finishAt must be greater than beginAt");
            children.Add((beginAt, finishAt, animation));
        }

        public void Commit(IAnimatable owner, string name, uint rate = 16, uint length = 250, Easing easing = null,
            Action<double, bool> finished = null, Func<bool> repeat = null)
        {
            owner.Animate(name, this, rate, length, easing, finished, repeat);
        }

        public IEnumerator GetEnumerator()
        {
            return children.Select(c => c.Animation).GetEnumerator();
        }

        /// <summary>Runs the animation to its end: the children in the order they finish, then this one's own step.</summary>
        internal double RunToEnd()
        {
            foreach (var child in children.OrderBy(c => c.FinishAt))
                child.Animation.RunToEnd();
            double value = start + (end - start) * easing.Ease(1);
            step?.Invoke(value);
            finished?.Invoke();
            return value;
        }
    }

    public static class AnimationExtensions
    {
        sealed class RunningAnimation
        {
            public Action<double, bool> Finished;
            public double Value;
        }

        static readonly ConditionalWeakTable<IAnimatable, Dictionary<string, RunningAnimation>> running =
            new ConditionalWeakTable<IAnimatable, Dictionary<string, RunningAnimation>>();

        /// <summary>
        /// The rate, length and easing arguments are ignored here, and RunToEnd only applies the
        /// animation's own easing at 1. In Xamarin.Forms the animation is stepped every rate
        /// milliseconds over length milliseconds through that easing.
        /// </summary>
        public static void Animate(this IAnimatable self, string name, Animation animation, uint rate = 16, uint length = 250,
            Easing easing = null, Action<double, bool> finished = null, Func<bool> repeat = null)
        {
            if (self == null)
                throw new ArgumentNullException(nameof(self));
            if (name == null)
                throw new ArgumentNullException(nameof(name));
            if (animation == null)
                throw new ArgumentNullException(nameof(animation));

            self.AbortAnimation(name);
            self.BatchBegin();
            double value;
            try
            {
                value = animation.RunToEnd();
            }
            finally
            {
                self.BatchCommit();
            }
            finished?.Invoke(value, false);
            if (repeat != null && repeat())
            {
                var animations = running.GetOrCreateValue(self);
                lock (animations)
                    animations[name] = new RunningAnimation { Finished = finished, Value = value };
            }
        }

        public static bool AbortAnimation(this IAnimatable self, string handle)
        {
            if (!running.TryGetValue(self, out var animations))
                return false;
            RunningAnimation animation;
            lock (animations)
            {
                if (!animations.TryGetValue(handle, out animation))
                    return false;
                animations.Remove(handle);
            }
            animation.Finished?.Invoke(animation.Value, true);
            return true;
        }

        /// <summary>
        /// An animation that does not repeat is never reported as running here, because it ends
        /// inside Animate. In Xamarin.Forms it counts as running until its length has passed.
        /// </summary>
        public static bool AnimationIsRunning(this IAnimatable self, string handle)
        {
            if (!running.TryGetValue(self, out var animations))
                return false;
            lock (animations)
                return animations.ContainsKey(handle);
        }
    }

    public static class ViewExtensions
    {
        /// <summary>Sets the opacity; the task's result is false (the animation was not cancelled).</summary>
        public static Task<bool> FadeTo(this VisualElement view, double opacity, uint length = 250, Easing easing = null)
        {
            return Run(view, "FadeTo", new Animation(v => view.Opacity = v, view.Opacity, opacity), length, easing);
        }

        public static Task<bool> TranslateTo(this VisualElement view, double x, double y, uint length = 250, Easing easing = null)
        {
            var animation = new Animation();
            animation.Add(0, 1, new Animation(v => view.TranslationX = v, view.TranslationX, x));
            animation.Add(0, 1, new Animation(v => view.TranslationY = v, view.TranslationY, y));
            return Run(view, "TranslateTo", animation, length, easing);
        }

        public static Task<bool> LayoutTo(this VisualElement view, Rectangle bounds, uint length = 250, Easing easing = null)
        {
            var animation = new Animation(v => view.Layout(bounds));
            return Run(view, "LayoutTo", animation, length, easing);
        }

        public static void CancelAnimations(this VisualElement view)
        {
            foreach (var handle in new[] { "LayoutTo", "TranslateTo", "FadeTo" })
                view.AbortAnimation(handle);
        }

        static Task<bool> Run(VisualElement view, string name, Animation animation, uint length, Easing easing)
        {
            if (view == null)
                throw new ArgumentNullException(nameof(view));
            var completion = new TaskCompletionSource<bool>();
            animation.Commit(view, name, 16, length, easing, (value, cancelled) => completion.TrySetResult(cancelled));
            return completion.Task;
        }
    }
}
