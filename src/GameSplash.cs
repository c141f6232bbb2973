/*
 * Counts frame time from Start. After three seconds it destroys its own object and adds GameDriver
 * to the object named GameStarter.
 */
using UnityEngine;

public class GameSplash : MonoBehaviour
{
	/// <summary>
	/// A negative value means idle; it is reset before the object is destroyed so that GameStart
	/// runs once.
	/// </summary>
	private float m_fTick = -1;
	private float m_fShowTime = 3;

	// Use this for initialization
	void Start()
	{
		m_fTick = 0;
	}
	void Release()
	{
	}

	void GameStart()
	{
		GameObject obj = GameObject.Find("GameStarter");
		if(obj==null)
		{
			Logger.LogError("Can not find stater game object.", true, false);
			return;
		}
		obj.AddComponent<GameDriver>();
	}

	void OnPostRender()
	{
		if (m_fTick < 0)
			return;
		m_fTick += Time.deltaTime;
		if (m_fTick >= m_fShowTime)
		{
			m_fTick = -1;
			Release();
			Destroy(this.gameObject);
			GameStart();
		}
	}
}
