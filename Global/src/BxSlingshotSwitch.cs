/*
 * Acts as the slingshot's switch by delegating to three BxBasicSwitch components that it attaches
 * at Awake to the middle and two side edges of the kicker. Slot numbers and state callbacks are
 * forwarded to all three, so any edge reports under the one slot.
 */
using UnityEngine;

public class BxSlingshotSwitch : BxBasicSwitch {

    BxBasicSwitch m_mid;
    BxBasicSwitch m_before;
    BxBasicSwitch m_after;

    void Awake () {
        // Added in Awake, which runs before any Start, so lookups of these components by the same
        // paths in Start find them.
        m_mid = transform.FindChild("sling/sling_animated/Kicker/joint").gameObject.AddComponent<BxBasicSwitch>();
        m_before = transform.FindChild("sling/sling_animated/Kicker/joint/beforebase").gameObject.AddComponent<BxBasicSwitch>();
        m_after = transform.FindChild("sling/sling_animated/Kicker/joint/afterbase").gameObject.AddComponent<BxBasicSwitch>();
    }

    public override void SetSlotNumber(int slot)
    {
        m_slot = slot;
        m_mid.SetSlotNumber(m_slot);
        m_before.SetSlotNumber(m_slot);
        m_after.SetSlotNumber(m_slot);
    }

    /// <summary>
    /// Left empty so the parent object's own colliders never report; only the three child switches
    /// do.
    /// </summary>
    public override void OnTriggerEnter(Collider other) {

    }

    public override void OnTriggerExit(Collider other) {

    }

    public override void OnCollisionEnter(Collision other) {
    }

    public override void OnCollisionExit(Collision other) {
    }

    public override void AddBehaviourStateCallBack(BxTableManager.BehaviourStateCallBack dest)
    {
        m_mid.AddBehaviourStateCallBack(dest);
        m_before.AddBehaviourStateCallBack(dest);
        m_after.AddBehaviourStateCallBack(dest);
    }

    public override void RemoveBehaviourStateCallBack(BxTableManager.BehaviourStateCallBack dest)
    {
        m_mid.RemoveBehaviourStateCallBack(dest);
        m_before.RemoveBehaviourStateCallBack(dest);
        m_after.RemoveBehaviourStateCallBack(dest);
    }

}
