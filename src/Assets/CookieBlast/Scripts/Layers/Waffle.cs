/*
 * Unity component that holds a public int color, a WAFFLE_TYPE and a Node field, with no methods.
 */
using UnityEngine;

namespace Assets.CookieBlast.Scripts.Layers {
	public class Waffle : MonoBehaviour {
		public int color;
		public WAFFLE_TYPE type;
		public Node node;
	}
}
