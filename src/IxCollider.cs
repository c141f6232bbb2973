using UnityEngine;

/// <summary>
/// The responder that IxOnCollideListener forwards its physics callbacks to.
/// </summary>
public interface IxCollider
{
    void OnTriggerEnter(Collider kOther);
    void OnTriggerExit(Collider kOther);
    void OnTriggerStay(Collider kOther);
    void OnCollisionEnter(Collision kCol);
}
