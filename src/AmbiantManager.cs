/*
 * Crossfades three ambient AudioSources each frame: Intro while the menu flag is set, otherwise
 * Fear or Idle depending on the fear flag.
 */
using UnityEngine;

public class AmbiantManager : MonoBehaviour 
{
	public bool bFear;
	public bool bMenu = true;
	public AudioSource Fear;
	public AudioSource Idle;
	public AudioSource Intro;
	public float SwitchAmbiantTime = 2.0f;

	void Start () 
	{

	}

	void Update() 
	{
		if(bMenu)
		{
			// Each step changes volume by deltaTime/SwitchAmbiantTime, so a full 0-to-1 fade takes
			// SwitchAmbiantTime seconds, 2 by default.
			Intro.volume = Mathf.Min(1,Intro.volume + Time.deltaTime/SwitchAmbiantTime);
			Idle.volume = Mathf.Max(0,Idle.volume - Time.deltaTime/SwitchAmbiantTime);
			Fear.volume = Mathf.Max(0,Fear.volume - Time.deltaTime/SwitchAmbiantTime);
		}
		else
		{
			Intro.volume = Mathf.Max(0,Intro.volume - Time.deltaTime/SwitchAmbiantTime);
			if(bFear)
			{
			 if(Fear.volume!= 1 || Idle.volume != 0)
			 {
				Fear.volume =  Mathf.Min(1,Fear.volume + Time.deltaTime/SwitchAmbiantTime);
				Idle.volume = Mathf.Max(0,Idle.volume - Time.deltaTime/SwitchAmbiantTime);
				}
			}
			else 
			{
				if(Idle.volume != 1 || Fear.volume != 0)
				{
					Idle.volume = Mathf.Min(1,Idle.volume + Time.deltaTime/SwitchAmbiantTime);
					Fear.volume = Mathf.Max(0,Fear.volume - Time.deltaTime/SwitchAmbiantTime);
				}
			}
		}
		// Both flags clear every frame, so another script must set them again each frame to keep
		// fear or menu music.
		bFear = false;
		bMenu = false;
	}
}
