/*
 * Shows the webcam image on a material and switches this object on at random. The chance and the
 * opacity rise with the paranoia level passed to SetParanoia.
 */
using UnityEngine;

public class NOTHINGTOSEEHERE : MonoBehaviour
{
	[SerializeField] private Material m_webcamMaterial;
	private WebCamTexture m_webcamTexture;
	private float timeToOff;
	// Use this for initialization
	void Start()
	{
		m_webcamTexture = new WebCamTexture();
		m_webcamTexture.Play();
		m_webcamMaterial.mainTexture = m_webcamTexture;
	}
	
	// Releases the webcam when the scene unloads.
	void OnDestroy()
	{
		m_webcamTexture.Stop();
	}

	// Update is called once per frame
	void Update()
	{
	}

	public void SetParanoia(int p)
	{
		// The off timer uses Time.deltaTime but counts down only when SetParanoia is called, which
		// Player does every physics step.
		timeToOff -= Time.deltaTime;
		if(timeToOff <= 0f) gameObject.active = false;
		if(p == 2) {
			// At level 2 the visibility is rolled again on every call, so each call shows the
			// image for that step only, with chance 0.003.
			gameObject.active = Random.value <= 0.003f;
			m_webcamMaterial.color = new Color(1f, 1f, 1f, 0.2f);
		}
		else if(p == 3)
		{
			if(Random.value <= 0.005f)
			{
				gameObject.active = true;
				timeToOff = 0.05f;
				m_webcamMaterial.color = new Color(1f, 1f, 1f, 0.5f);
			}
		}
		else if(p == 4) {
			if(Random.value <= 0.006f) {
				gameObject.active = true;
				timeToOff = 0.12f;
				m_webcamMaterial.color = Color.white;
			}
		}
	}
}
