/*
 * Runs the startup sequence as one coroutine. It shows the logo plane, holds it only when save
 * data asks for it, fades it to black and plays the intro movie. It then shows the loading GUI,
 * loads textures and the MainMenu scene, and waits for the static loadingProgress to reach 100.
 * Finally it destroys its own objects and starts the menu ambient sound. The splash, logo plane,
 * black plane and loading GUI are kept across the scene load so the coroutine can finish after
 * MainMenu replaces the scene.
 */
using UnityEngine;
using System.Collections;

public class Splash : MonoBehaviour {
	public Camera camera;
	public Renderer galtanoPlane, zalderexPlane, blackPlane;
	public float fadeLength = 0.5f;
	public float galtanoTime = 1f, zalderexTime = 2f, timeBetweenLogos = 0.5f;
	
	public RetinaLoader retinaLoader;
	
	private bool isReadyToFadeout = false;
	public static float loadingProgress;
	public LoadingGUI loadingGUI;
	
	public static Splash instance = null;
	
	void Start () {
		instance = this;
		float Retina = 1f;
		
		// Without these calls Application.LoadLevel would destroy this component and stop Matinee
		// midway.
		DontDestroyOnLoad(this);
		DontDestroyOnLoad(galtanoPlane);
		DontDestroyOnLoad(blackPlane);
		DontDestroyOnLoad(loadingGUI);
		
		loadingGUI.gameObject.SetActive(false);
		
		UserSaveData.Load();
		
		StartCoroutine(Matinee());	
	}
	
	IEnumerator Matinee () {
		galtanoPlane.gameObject.SetActive(true);
		zalderexPlane.gameObject.SetActive(false);
		blackPlane.gameObject.SetActive(false);
		
		// When no logo hold is needed, the fade starts at once, so the logo shows only for
		// fadeLength.
		if (UserSaveData.NeedLogoShow ()) {
			yield return new WaitForSeconds(galtanoTime);
		}
		
		yield return StartCoroutine(FadeOut(galtanoPlane));

		camera.backgroundColor = new Color(0f, 0f, 0f, 1f);
		
		// The flag is set before playing. Only the first run gets the unskippable movie (Hidden
		// controls); later runs can be cancelled by input.
		if (!UserSaveData.IsIntroShowed) {
			UserSaveData.IsIntroShowed = true;
			Handheld.PlayFullScreenMovie("intro.mp4", Color.black, FullScreenMovieControlMode.Hidden);
		} else {
			Handheld.PlayFullScreenMovie("intro.mp4", Color.black, FullScreenMovieControlMode.CancelOnInput);	
		}
		yield return new WaitForSeconds(0.2f);
		
		loadingGUI.gameObject.SetActive(true);
		loadingGUI.Init();
		
		retinaLoader.LoadTextures(  /* useRetina */ false);
		Application.LoadLevel("MainMenu");
		UserSaveData.LastLogoShowedDate = System.DateTime.Now;
		
		// Other code sets the static loadingProgress. This polls once per frame, and nothing below
		// runs until it reaches 100.
		while (loadingProgress < 100)
			yield return new WaitForSeconds(0.0f);

		galtanoPlane.gameObject.SetActive(false);

		blackPlane.material.color = new Color(0f, 0f, 0f, 1f);
		blackPlane.gameObject.SetActive(true);

		Destroy(loadingGUI.gameObject);
		Destroy(galtanoPlane.gameObject);
		Destroy(blackPlane.gameObject);
		Destroy(gameObject);
		instance = null;

		if (CGame.Instance != null)
			CGame.Instance.PlaySoundMenuAmbient();
	}
	
	/// <summary>
	/// Over fadeLength seconds the target goes from grey 0.5 to 0 and the camera background from
	/// white to black. With fadeLength 0.5 and dt 0.25, col = 0.5 - 0.25/0.5/2 = 0.25 and col2 =
	/// 0.5. Both are forced to black at the end, since dt rarely lands exactly on fadeLength.
	/// </summary>
	IEnumerator FadeOut(Renderer target) {
		float dt = 0;
		while (dt < fadeLength ) {
			float col = 0.5f - dt / fadeLength / 2f;
			target.material.color = new Color(col, col, col, 1f);
			float col2 = 1f - dt / fadeLength;
			camera.backgroundColor = new Color(col2, col2, col2, 1f);
			yield return 0;
			dt += Time.deltaTime;
		}
		target.material.color = new Color(0f, 0f, 0f, 1f);
		camera.backgroundColor = new Color(0f, 0f, 0f, 1f);
	}
	
	/// <summary>
	/// Mirrors FadeOut. The target rises from 0 to grey 0.5 and the background from black to white,
	/// then both are set to their end values.
	/// </summary>
	IEnumerator FadeIn(Renderer target) {
		float dt = 0;
		while (dt < fadeLength) {
			float col = dt / fadeLength / 2f;
			target.material.color = new Color(col, col, col, 1f);
			float col2 = dt / fadeLength;
			camera.backgroundColor = new Color(col2, col2, col2, 1f);
			yield return 0;
			dt += Time.deltaTime;
		}
		target.material.color = new Color(0.5f, 0.5f, 0.5f, 1f);	
		camera.backgroundColor = new Color(1f, 1f, 1f, 1f);	
	}
}
