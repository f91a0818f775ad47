 
/*
 * Unity component that holds public Rigidbody references for a front wheel, back wheel and frame.
 */
using UnityEngine;
using UnityEngine.UI;
 
using UnityEngine.Purchasing;
 
 
    public class Bicycle : MonoBehaviour {
        public Rigidbody frontWheel;
        public Rigidbody backWheel;
        public Rigidbody frame;

        private void FixedUpdate() {
        }
    }
