/*
 * Close deactivates the assigned popup object through NGUITools.
 */
using UnityEngine;

[RequireComponent(typeof(UIButton))]
public class CloseButton : MonoBehaviour 
{
    public GameObject popup;
    
    public void Close()
	{
		NGUITools.SetActive(popup, false);
	}
}
