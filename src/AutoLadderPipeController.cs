/*
 * At start, walks every bone under the first child. Each bone is tagged Untouchable and put on the
 * HosepipeBones layer. The first bone is pinned to the PipeShaft rigidbody with a FixedJoint, and
 * the last bone is set back to Untagged. With a single bone, that bone gets both the joint and the
 * Untagged tag.
 */
using UnityEngine;

public class AutoLadderPipeController : MonoBehaviour {

    // Use this for initialization
    void Start() {
        for (int i = 0; i < gameObject.transform.GetChild(0).childCount; i++) {
            GameObject bone = gameObject.transform.GetChild(0).GetChild(i).gameObject;
            bone.tag = "Untouchable";

            bone.layer = LayerMask.NameToLayer("HosepipeBones");

            if(i == 0) {
                FixedJoint joint = bone.AddComponent<FixedJoint>();
                joint.connectedBody = GameObject.Find("PipeShaft").rigidbody;
            }

            if (i == gameObject.transform.GetChild(0).childCount - 1) {
                bone.tag = "Untagged";
            }
        }
    }

    // Update is called once per frame
    void Update() {

    }
}
