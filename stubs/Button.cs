// Stand-in for the game engine's on-screen button (namespace UnityEngine.UI). The host wires each
// click; a click while the button's object is hidden does nothing.
using System;

namespace UnityEngine.UI
{
	public class Button : Behaviour
	{
		public Action onClick;

		public void Click()
		{
			if (gameObject.activeInHierarchy)
			{
				onClick?.Invoke();
			}
		}
	}
}
