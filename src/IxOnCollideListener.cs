/*
 * Forwards trigger enter, stay and exit and collision enter messages to the IxCollider given by
 * SetHitResponder. Until one is set, or after OnDestroy clears it, these messages are dropped.
 */
using UnityEngine;

public class IxOnCollideListener : MonoBehaviour
{
	protected IxCollider         m_kHR;
	public    void               SetHitResponder(IxCollider kHR)
	{
		m_kHR = kHR;
	}
	
	public void OnTriggerEnter(Collider kOther)
	{
		if (m_kHR != null)
		{
			m_kHR.OnTriggerEnter(kOther);
		}
	}
	
	public void OnTriggerExit(Collider kOther)
	{
		if (m_kHR != null)
		{
			m_kHR.OnTriggerExit(kOther);
		}
	}
	
	public void OnCollisionEnter(Collision kCol)
	{
		if (m_kHR != null)
		{
			m_kHR.OnCollisionEnter(kCol);
		}
	}


	public void OnTriggerStay(Collider kOther)
	{
		if (m_kHR != null)
		{
			m_kHR.OnTriggerStay(kOther);
		}
	}
	
	void OnDestroy()
	{
		m_kHR = null;
	}
}
