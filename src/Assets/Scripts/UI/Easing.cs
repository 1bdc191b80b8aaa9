/// <summary>
/// Interpolates from start to end by t, either straight or with quadratic ease-in-out. Any type
/// other than EaseInOutQuad takes the linear path.
/// </summary>
public static class Easing {

	public enum EasingType {

		Linear,
		EaseInOutQuad

	}

	public static float Ease (EasingType easingType, float start, float end, float t) {

		if (easingType == EasingType.EaseInOutQuad) {
			return EaseInOutQuad(start, end, t);
		}

		return start + (end - start) * t;

	}

	public static float EaseInOutQuad (float start, float end, float t) {

		end -= start;
		t *= 2;
		if (t < 1) {
			return end / 2 * t * t + start;
		}

		t--;
		return -end / 2 * (t * (t - 2) - 1) + start;

	}

}
