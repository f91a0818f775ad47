// Stand-in for DynamicUI (an outside UI package, not in this repo): DUIButton, a button whose press
// raises onClick. The host presses it directly through Press().
using UnityEngine;
using UnityEngine.Events;

namespace DynamicUI
{
    public class DUIButton : MonoBehaviour
    {
        public UnityEvent onClick = new UnityEvent();

        public void Press()
        {
            onClick.Invoke();
        }
    }
}
