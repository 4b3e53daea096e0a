/*
 * Setting the text property activates the GameObject and restarts a timer, which Update advances
 * each frame until m_DisplayTime seconds pass, then hides the object.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Text))]
public class UITextAutoHide : MonoBehaviour 
{
	Text m_Text;
	public float m_DisplayTime=5;

	/// <summary>
	/// A negative value means no countdown is running.
	/// </summary>
	float m_CurDisplayTime=-1;

	void Awake()
	{
		m_Text = GetComponent<Text>();
	}

	public string text
	{
		get{ return m_Text.text; }
		set
		{
			gameObject.SetActive(true);
			m_Text.text = value;
			m_CurDisplayTime = 0;
		}
	}

	void Update()
	{
		if(m_CurDisplayTime>=0)
		{
			m_CurDisplayTime+=Time.deltaTime;
			if(m_CurDisplayTime>=m_DisplayTime)
			{
				gameObject.SetActive(false);
				m_CurDisplayTime=-1;
			}
		}
	}


}
