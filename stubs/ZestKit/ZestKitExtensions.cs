// Stand-in for the Prime31 ZestKit tween library: the ZK...To extension methods the scripts call.
using UnityEngine;
using UnityEngine.UI;

namespace Prime31.ZestKit
{
	/// <summary>
	/// Each method wraps the extended object's getter and setter in a PropertyTween whose target is
	/// that object itself and whose blend is a straight linear a + (b - a) * t.
	/// </summary>
	public static class ZestKitExtensions
	{
		private static ITween<Vector3> Tween3(object target, System.Func<Vector3> get, System.Action<Vector3> set, Vector3 to, float duration)
		{
			return new PropertyTween<Vector3>(target, get, set, (a, b, t) => a + (b - a) * t, to, duration);
		}

		public static ITween<Vector3> ZKpositionTo(this Transform self, Vector3 to, float duration = 0.3f)
		{
			return Tween3(self, () => self.position, v => self.position = v, to, duration);
		}

		public static ITween<Vector3> ZKlocalPositionTo(this Transform self, Vector3 to, float duration = 0.3f)
		{
			return Tween3(self, () => self.localPosition, v => self.localPosition = v, to, duration);
		}

		public static ITween<Vector3> ZKlocalScaleTo(this Transform self, Vector3 to, float duration = 0.3f)
		{
			return Tween3(self, () => self.localScale, v => self.localScale = v, to, duration);
		}

		public static ITween<Vector3> ZKanchoredPosition3DTo(this RectTransform self, Vector3 to, float duration = 0.3f)
		{
			return Tween3(self, () => self.anchoredPosition3D, v => self.anchoredPosition3D = v, to, duration);
		}

		public static ITween<Vector2> ZKanchoredPositionTo(this RectTransform self, Vector2 to, float duration = 0.3f)
		{
			return new PropertyTween<Vector2>(self, () => self.anchoredPosition, v => self.anchoredPosition = v,
				(a, b, t) => a + (b - a) * t, to, duration);
		}

		public static ITween<float> ZKalphaTo(this Image self, float to, float duration = 0.3f)
		{
			return new PropertyTween<float>(self, () => self.color.a, v => { Color c = self.color; c.a = v; self.color = c; },
				(a, b, t) => a + (b - a) * t, to, duration);
		}

		public static ITween<Color> ZKcolorTo(this Image self, Color to, float duration = 0.3f)
		{
			return new PropertyTween<Color>(self, () => self.color, v => self.color = v,
				(a, b, t) => new Color(a.r + (b.r - a.r) * t, a.g + (b.g - a.g) * t, a.b + (b.b - a.b) * t, a.a + (b.a - a.a) * t), to, duration);
		}
	}
}
