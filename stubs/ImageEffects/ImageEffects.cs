// Stand-in for Unity's Standard Assets image effects: components that only carry `enabled`.
using UnityEngine;

namespace UnityStandardAssets.ImageEffects
{
	/// <summary>
	/// Does nothing here, while Unity's BlurOptimized blurs the camera image.
	/// </summary>
	public class BlurOptimized : MonoBehaviour
	{
	}

	public class ColorCorrectionCurves : MonoBehaviour
	{
	}

	public class ScreenOverlay : MonoBehaviour
	{
	}

	public class DesaturateEffect : MonoBehaviour
	{
	}

	public class BloomAndFlares : MonoBehaviour
	{
	}
}
