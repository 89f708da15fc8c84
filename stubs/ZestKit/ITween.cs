// Stand-in for the Prime31 ZestKit tween library: the tween interfaces, eases and loop types the scripts use.
using System;

namespace Prime31.ZestKit
{
	public interface ITweenable
	{
		bool isRunning();
		void start();
		void pause();
		void resume();
		/// <summary>Ends the tween; with bringToCompletion it jumps to the end value and runs the completion handler.</summary>
		void stop(bool bringToCompletion = false);
	}

	public interface ITween<T> : ITweenable where T : struct
	{
		ITween<T> setEaseType(EaseType easeType);
		ITween<T> setDelay(float delay);
		ITween<T> setCompletionHandler(Action<ITween<T>> completionHandler);
		/// <summary>PingPong: loops there-and-back cycles.</summary>
		ITween<T> setLoops(LoopType loopType, int loops = 1, float delayBetweenLoops = 0f);
		ITween<T> setFrom(T from);
	}

	public enum LoopType { None, PingPong }

	public enum EaseType { Linear, QuadIn, QuadOut, QuadInOut, CubicOut, CubicInOut, QuartIn, ExpoOut, BackOut }

	internal static class Ease
	{
		public static float Apply(EaseType type, float t)
		{
			switch (type)
			{
				case EaseType.QuadIn: return t * t;
				case EaseType.QuadOut: return t * (2f - t);
				case EaseType.QuadInOut: return t < 0.5f ? 2f * t * t : -1f + (4f - 2f * t) * t;
				case EaseType.CubicOut: t -= 1f; return t * t * t + 1f;
				case EaseType.CubicInOut: return t < 0.5f ? 4f * t * t * t : (t - 1f) * (2f * t - 2f) * (2f * t - 2f) + 1f;
				case EaseType.QuartIn: return t * t * t * t;
				case EaseType.ExpoOut: return t >= 1f ? 1f : 1f - (float)Math.Pow(2.0, -10.0 * t);
				case EaseType.BackOut: const float s = 1.70158f; t -= 1f; return t * t * ((s + 1f) * t + s) + 1f;
				default: return t;
			}
		}
	}
}
