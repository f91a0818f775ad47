/*
 * Pooled obstacle whose spike children are arranged by width. Init records each spike's local
 * position, and SetWidth restores those positions before hiding or moving spikes for the given
 * width. The pool picks an obstacle only while it is inactive; Pick activates it and ResetObject
 * deactivates it.
 */
using UnityEngine;
using HandyUtilities;

public class Obstacle : HandyUtilities.PoolSystem.PooledObject<Obstacle> {

    public Transform[] spikes;

    Vector3[] defaultPoses;

    float xPos1 = .5f;
    float xPos2 = -.5f;

    public override bool isVisible
    {
        get
        {
            return true;
        }
    }

    public override Obstacle Object
    {
        get
        {
            return this;
        }
    }

    public override void Init()
    {
        base.Init();
        defaultPoses = new Vector3[spikes.Length];
        for(int i = 0; i < defaultPoses.Length; i++) {
            defaultPoses[i] = spikes[i].localPosition;
        }
    }

    /// <summary>
    /// Init must have run first. Widths under 2 drop spikes 0 and 1 to y -1000. From 2 up to 2.5,
    /// spike 0 is dropped and spikes 1 and 2 move to y 0 at z 0.5 and -0.5, which needs at least
    /// three spikes. At 2.5 and above the recorded layout is kept.
    /// </summary>
    public void SetWidth(float w) {
        if(spikes.Length == 0) {
            return;
        }
        for(int i = 0; i < defaultPoses.Length; i++) {
            spikes[i].localPosition = defaultPoses[i];
        }
        if (w < 2) {
            spikes[0].localPosition=spikes[0].localPosition.SetY(-1000);
            spikes[1].localPosition = spikes[1].localPosition.SetY(-1000);
        }
        else if (w < 2.5f) {
            spikes[0].localPosition = spikes[0].localPosition.SetY(-1000);
            spikes[1].localPosition = spikes[1].localPosition.SetY(0).SetZ(xPos1);

            spikes[2].localPosition = spikes[2].localPosition.SetY(0).SetZ(xPos2);
        }
        else if(w >= 2.5f){
            for (int i = 0; i < defaultPoses.Length; i++) {
                spikes[i].localPosition = defaultPoses[i];
            }
        }
    }

    public override bool IsReadyToPick()
    {
        return !isActive;
    }

    public override void Pick()
    {
        SetActive(true);
    }

    public override void ResetObject()
    {
        SetActive(false);
    }

}
