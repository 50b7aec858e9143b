/*
 * Shows its object only when the trick ID matches m_modelID.
 */
using UnityEngine;

public class ResultModelID : MonoBehaviour
{
	[SerializeField]
	private string m_modelID = null;

	public void TrySetActive (string clientID)
	{
		gameObject.SetActive (clientID == m_modelID);
	}
}
