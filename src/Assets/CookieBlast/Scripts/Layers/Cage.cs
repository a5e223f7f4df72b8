/*
 * Unity component that holds a public CAGE_TYPE and a Node field, with no behaviour of its own.
 */
using UnityEngine;

namespace Assets.CookieBlast.Scripts.Layers {
	public class Cage : MonoBehaviour {
		
		public CAGE_TYPE type;
		public Node node;
		
	}
}
