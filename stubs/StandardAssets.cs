// Stand-ins for the engine's standard assets (image effects and the first-person controller),
// which can't be had here: written for this project from its callers, with only the members they
// use. No effect is drawn; the values set on them are kept for the host to show.
using UnityEngine;

namespace UnityStandardAssets.ImageEffects {
	public class DepthOfField : Behaviour {
		public float focalLength;
		public float aperture;
	}

	public class MotionBlur : Behaviour {
	}

	public class ScreenSpaceAmbientOcclusion : Behaviour {
	}
}

namespace UnityStandardAssets.Characters.FirstPerson {
	public class MouseLook {
		public float XSensitivity = 2f;
		public float YSensitivity = 2f;
	}

	public class FirstPersonController : Behaviour {
		public bool canMouseLook = true;
		public MouseLook m_MouseLook = new MouseLook();
	}
}
