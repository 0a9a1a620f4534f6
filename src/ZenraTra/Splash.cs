/*
 * Runs the startup sequence on the splash camera. It loads saved user data, shows the logos at
 * most once per day, plays the intro movie, then loads MainMenu asynchronously. The splash objects
 * survive the scene change and are destroyed once the static loadingProgress reaches 100. Fades
 * move the camera background and the plane's material color together between black and white.
 */
using UnityEngine;
using System.Collections;

namespace ZenraTra
{
	[RequireComponent(typeof(Camera))]
	public class Splash : MonoBehaviour
	{
		public LoadingGUI loadingGUI;

		[Header("Galtano")]
		public GameObject galtanoPlane;

		[Header("Zalderex")]
		public bool showZalderexLogo;
		public GameObject zalderexPlane;

		private Camera splashCamera;

		public float fadeLength = 0.5f;
		public float timeBetweenLogos = 0.5f;
		public float galtanoTime = 1.0f;
		public float zalderexTime = 2.0f;

		public static float loadingProgress = 0;

		void Start()
		{
			splashCamera = GetComponent<Camera>();
			DontDestroyOnLoad(gameObject);
			DontDestroyOnLoad(galtanoPlane);
			DontDestroyOnLoad(loadingGUI);
			loadingGUI.gameObject.SetActive(false);
			// Must run before Matinee starts, because NeedLogoShow and IsIntroShowed read the
			// loaded values.
			UserSaveData.Load();
			StartCoroutine(Matinee());
		}

		IEnumerator Matinee()
		{
			galtanoPlane.SetActive(false);
			zalderexPlane.SetActive(false);

			if (UserSaveData.NeedLogoShow())
			{
				galtanoPlane.SetActive(true);
				yield return new WaitForSeconds(galtanoTime);
				yield return FadeOut(galtanoPlane);		

				if (showZalderexLogo)
				{
					yield return new WaitForSeconds(timeBetweenLogos);
					yield return FadeIn(zalderexPlane);
					yield return new WaitForSeconds(zalderexTime);
					yield return FadeOut(zalderexPlane);
				}

				// Recording today's midnight makes NeedLogoShow false for the rest of the day.
				UserSaveData.LastLogoShowedDate = System.DateTime.Now.Date;
			}

			// intro movie part ...
			if (!UserSaveData.IsIntroShowed)
			{
				// The flag is saved before the movie plays. The first viewing hides the controls
				// so it cannot be skipped; later viewings cancel on input.
				UserSaveData.IsIntroShowed = true;
				Handheld.PlayFullScreenMovie("intro.mp4", Color.black, FullScreenMovieControlMode.Hidden);
			}
			else
			{
				Handheld.PlayFullScreenMovie("intro.mp4", Color.black, FullScreenMovieControlMode.CancelOnInput);
			}

			yield return new WaitForSeconds(0.2f);
			
			loadingGUI.gameObject.SetActive(true);
			loadingGUI.Init();
			yield return null;
			RetinaLoader.LoadTextures(false);
			yield return Application.LoadLevelAsync("MainMenu");

			// This class only reads loadingProgress, so the loop polls every frame until it
			// reaches 100.
			while (loadingProgress < 100)
			{
				yield return new WaitForSeconds(0);
			}
			
			Destroy(galtanoPlane);
			Destroy(zalderexPlane);
			Destroy(gameObject);
			Destroy(loadingGUI.gameObject);		
			if(CGame.Instance != null)
			    CGame.Instance.PlaySoundMenuAmbient();
		}

		Coroutine FadeIn(GameObject go)
		{
			return StartCoroutine(FadeInProc(go));
		}

		IEnumerator FadeInProc(GameObject go)
		{
			Renderer target = go.renderer;
			if (target == null) yield break;

			go.SetActive(true);

			float dt = 0;
			while (dt < fadeLength)
			{
				// Brightness rises linearly with elapsed time: with fadeLength 0.5 and dt 0.25,
				// the color is gray 0.5. The last frame may stop short of 1, so white is set
				// explicitly after the loop.
				float frac = dt/fadeLength;
				Color col = new Color(frac, frac, frac, 1.0f);
				splashCamera.backgroundColor = col;
				target.material.SetColor(ShaderID._Color, col);
				yield return null;
				dt += Time.deltaTime;
			}

			splashCamera.backgroundColor = Color.white;
			target.material.SetColor(ShaderID._Color, Color.white);
		}
		
		Coroutine FadeOut(GameObject go)
		{
			return StartCoroutine(FadeOutProc(go));
		}

		IEnumerator FadeOutProc(GameObject go)
		{
			Renderer target = go.renderer;
			if (target == null) yield break;

			go.SetActive(true);

			float dt = 0;
			while (dt < fadeLength)
			{
				float frac = 1 - dt/fadeLength;
				Color col = new Color(frac, frac, frac, 1.0f);
				splashCamera.backgroundColor = col;
				target.material.SetColor(ShaderID._Color, col);
				yield return null;
				dt += Time.deltaTime;
			}

			// Sets exact black and hides the object, because the loop's last frame may stop above
			// 0.
			splashCamera.backgroundColor = Color.black;
			target.material.SetColor(ShaderID._Color, Color.black);
			go.SetActive(false);
		}
	}
}
