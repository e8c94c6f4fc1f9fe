// Stand-in for DOTween (DG.Tweening): transform tweens (DOMove, DOScale) with OnComplete.
// Tweens advance by scaled Time.deltaTime on each engine frame (Player.OnUpdate), ease OutQuad
// like DOTween's default, take their start value on their first update, stop when their target is
// destroyed, and are all dropped on Player.OnReset.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
	public delegate void TweenCallback();

	public class Tween
	{
		private static readonly List<Tween> Active = new List<Tween>();

		private readonly UnityEngine.Object _target;
		private readonly float _duration;
		private float _elapsed;
		private bool _started;
		private TweenCallback _onComplete;

		static Tween()
		{
			Player.OnUpdate += UpdateAll;
			Player.OnReset += Active.Clear;
		}

		protected Tween(UnityEngine.Object target, float duration)
		{
			_target = target;
			_duration = duration;
			Active.Add(this);
		}

		public Tween OnComplete(TweenCallback action)
		{
			_onComplete = action;
			return this;
		}

		public void Kill()
		{
			Active.Remove(this);
		}

		protected virtual void Begin()
		{
		}

		/// <param name="t">Eased progress, 0 to 1.</param>
		protected virtual void Apply(float t)
		{
		}

		private static void UpdateAll()
		{
			foreach (Tween tween in Active.ToArray())
			{
				if (Active.Contains(tween))
				{
					tween.Step(Time.deltaTime);
				}
			}
		}

		private void Step(float deltaTime)
		{
			if (_target == null)
			{
				Kill();
				return;
			}
			if (!_started)
			{
				_started = true;
				Begin();
			}
			_elapsed += deltaTime;
			float t = _duration > 0f ? Mathf.Clamp01(_elapsed / _duration) : 1f;
			Apply(t * (2f - t));
			if (t >= 1f)
			{
				Kill();
				_onComplete?.Invoke();
			}
		}
	}

	/// <summary>
	/// Tweens a Vector3 read and written through the given accessors.
	/// </summary>
	public class Tweener : Tween
	{
		private readonly Func<Vector3> _getter;
		private readonly Action<Vector3> _setter;
		private readonly Vector3 _endValue;
		private Vector3 _startValue;

		public Tweener(UnityEngine.Object target, Func<Vector3> getter, Action<Vector3> setter, Vector3 endValue, float duration)
			: base(target, duration)
		{
			_getter = getter;
			_setter = setter;
			_endValue = endValue;
		}

		protected override void Begin()
		{
			_startValue = _getter();
		}

		protected override void Apply(float t)
		{
			_setter(Vector3.LerpUnclamped(_startValue, _endValue, t));
		}
	}

	public static class ShortcutExtensions
	{
		public static Tweener DOMove(this Transform target, Vector3 endValue, float duration)
		{
			return new Tweener(target, () => target.position, v => target.position = v, endValue, duration);
		}

		public static Tweener DOScale(this Transform target, Vector3 endValue, float duration)
		{
			return new Tweener(target, () => target.localScale, v => target.localScale = v, endValue, duration);
		}
	}
}
