/*
 * Spins an image at m_DegPerSec around the z axis. It can also place itself 160 units below its
 * anchor.
 */
using UnityEngine;
using UnityEngine.UI;

public class ProgressIndicator : MonoBehaviour
{
	public GameObject m_Image;
	public Text m_Text;
	public float m_DegPerSec = 360.0f;
	public bool m_AutoPosition = true;

	private float m_SpinnerAngle = 0.0f;
	
	void Start()
	{
		if(m_AutoPosition)
		{
			RectTransform rect = gameObject.GetComponent<RectTransform>();
			rect.anchoredPosition = new Vector2(0.0f, -160.0f);
		}
	}
	
	// Update is called once per frame
	void Update()
	{
		m_SpinnerAngle += m_DegPerSec * Time.deltaTime;
		// Keeps the angle within 0 to 360 degrees. The negative rotation turns the image
		// clockwise.
		if(360.0f < m_SpinnerAngle)
		{ 
			m_SpinnerAngle -= 360.0f;
		}
		m_Image.transform.rotation = Quaternion.Euler(0.0f, 0.0f, -m_SpinnerAngle);
	}

	void OnEnable()
	{
		// Each time the indicator is shown, the spin starts again from 0.
		m_SpinnerAngle = 0.0f;
	}
}
