/*
 * Plays short interface sound effects through a single AudioSource. Callers reach it through
 * Instance, which finds the scene's SoundManager on first use and caches it.
 */
using UnityEngine;
using uZone;

public class SoundManager : MonoBehaviour {
	private static SoundManager _instance;
	/*clips*/
	public AudioClip click;
	public AudioClip eventHappens;
	public AudioClip openDoor;
	public AudioClip paper;
	public AudioClip battle;
	
	/*source*/
	public AudioSource source;
		
	public static SoundManager Instance
	{
		get
		{
			if(_instance == null)
			{
				_instance = FindObjectOfType<SoundManager>();
			}
			return _instance;
		}
	}
	// Use this for initialization
	void Awake () {
		// Keeps this object alive across scene loads so the cached instance stays valid.
		DontDestroyOnLoad(this);
	
	}
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
	}
	public void LaunchClick()
	{
		source.PlayOneShot(click);
	}
	
	public void LaunchEvent()
	{
		source.PlayOneShot(eventHappens);
	}
	
	public void LaunchOpenDoor ()
	{
		source.PlayOneShot(openDoor);
	}
	
	public void LaunchPaper ()
	{
		source.PlayOneShot(paper);
	}
}
