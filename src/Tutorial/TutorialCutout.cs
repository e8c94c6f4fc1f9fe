/*
 * Drives a full-screen tutorial overlay through a shader material's circle and rectangle cutout
 * parameters and the image's alpha. While enabled it listens for tutorial action events, and each
 * one runs ReceiveCoroutine. For the SHOW_CUTOUT key, that coroutine can wait, then spans a
 * rectangle between two keyed items and centers a circle on a keyed item or button. It then fades
 * the overlay or sets its opacity. Screen points are converted to 0..1 coordinates before they
 * reach the material, and Start sends the screen's aspect scale once.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using Lanretor.Events;
using Lanretor.Util;

namespace Tutorial
{
	public class TutorialCutout : MonoBehaviour
	{
		public Material material;
		/// <summary>
		/// Screen size divided by its larger side, computed once in Start; for example, 1920x1080
		/// gives (1, 0.5625).
		/// </summary>
		public Vector2 screenScale;
		/// <summary>
		/// The running fade coroutine, kept so that a new fade can stop the old one before
		/// starting.
		/// </summary>
		public Coroutine animateRoutine;
		public Image image;
		public float targetValue = 0.6f;
		// Use this for initialization
		void Start ()
		{
			float max = Mathf.Max(Screen.width, Screen.height);
			screenScale = new Vector2(Screen.width/max, Screen.height/max);
			material.SetFloat("_CircleScaleX", screenScale.x);
			material.SetFloat("_CircleScaleY", screenScale.y);
		}
		

		public void SetCutout(float width)
		{
			material.SetFloat("_CircleCutoutRadius", width);
		}

		public void SetCircleTarget(Vector2 position)
		{
			// Converts a pixel position to a clamped 0..1 fraction of the screen, so (960, 1080)
			// on a 1920x1080 screen gives (0.5, 1), and off-screen points stick to the edge.
			float posX = Mathf.Clamp01(position.x / Screen.width);
			float posY = Mathf.Clamp01(position.y / Screen.height);
			SetCircleNormalized(new Vector2(posX, posY));
		}

		public void SetSquareTarget(Vector2 topRight, Vector2 botLeft)
		{
			float posX = Mathf.Clamp01(topRight.x / Screen.width);
			float posY = Mathf.Clamp01(topRight.y / Screen.height);

			float botX = Mathf.Clamp01(botLeft.x / Screen.width);
			float botY = Mathf.Clamp01(botLeft.y / Screen.height);
			SetSquareCorners(new Vector2(posX, posY), new Vector2(botX, botY));
		}

		/// <summary>
		/// Takes corners that are already normalized; passing the same point for both collapses the
		/// rectangle, as ReceiveCoroutine does with (0.5, 0.5).
		/// </summary>
		public void SetSquareCorners(Vector2 topRight, Vector2 botLeft)
		{
			material.SetFloat("_SquareTopRightX", topRight.x);
			material.SetFloat("_SquareTopRightY", topRight.y);
			material.SetFloat("_SquareBotLeftX", botLeft.x);
			material.SetFloat("_SquareBotLeftY", botLeft.y);
		}

		public void SetCircleNormalized(Vector2 position)
		{
			material.SetFloat("_CircleCenterX", position.x);
			material.SetFloat("_CircleCenterY", position.y);
		}

		public void OnEnable()
		{
			SingletonBehaviour<EventManager>.Instance.AddListener<TutorialActionEvent>(DidReceiveTutorialAction);
		}

		public void OnDisable()
		{
			var eventManager = SingletonBehaviour<EventManager>.Instance;
			if(eventManager!= null)
			{
				eventManager.RemoveListener<TutorialActionEvent>(DidReceiveTutorialAction);
			}
		}

		private void AnimateShow()
		{
			if(animateRoutine != null)
			{
				StopCoroutine(animateRoutine);
			}
			animateRoutine = StartCoroutine(AnimateRoutine(targetValue));
		}

		private void AnimateHide()
		{
			if(animateRoutine != null)
			{
				StopCoroutine(animateRoutine);
			}
			animateRoutine = StartCoroutine(AnimateRoutine(0));
		}

		/// <summary>
		/// Each fixed step moves alpha 20% of the remaining gap, so fading from 0 toward 0.6 gives
		/// 0.12, 0.216, 0.293 and so on. Once within 0.005 it snaps to the exact target. The
		/// material is assigned first so that the image renders with the cutout shader.
		/// </summary>
		private IEnumerator AnimateRoutine(float targetAlpha)
		{
			image.material = material;
			
			var color = image.color;
			
			while(Mathf.Abs(targetAlpha - color.a) > 0.005f)
			{
				color.a = Mathf.Lerp(image.color.a, targetAlpha, 0.2f);
				image.color = color;
				yield return new WaitForFixedUpdate();
			}
			color.a = targetAlpha;
			image.color = color;
		}

		public void SetOpacity(float alpha)
		{
			image.material = material;
			Color color = image.color;
			color.a = alpha;
			image.color = color;
		}

		/// <summary>
		/// Handles the event as a coroutine so that a delay entry can pause it.
		/// </summary>
		public void DidReceiveTutorialAction(TutorialActionEvent actionEvent)
		{
			StartCoroutine(ReceiveCoroutine(actionEvent));
		}

		/// <summary>
		/// Uses the world camera of the nearest parent Canvas, so the item must sit under a canvas
		/// that has one.
		/// </summary>
		private Vector2 GetScreenPoint(RectTransform rect)
		{
			var canvas = rect.GetComponentInParent<Canvas>();
			var cam = canvas.worldCamera;
			return (Vector2)cam.WorldToScreenPoint(rect.position);
		}

		/// <summary>
		/// Only SHOW_CUTOUT is handled, and other keys end at once. Table values are unboxed with
		/// casts, so delay must be stored as a float.
		/// </summary>
		private IEnumerator ReceiveCoroutine(TutorialActionEvent actionEvent)
		{
			if(actionEvent.eventKey== "SHOW_CUTOUT")
			{					
				var table = actionEvent.table;
				//animate table should have a "show" or "hide"
				//itemCenter should have a string "ITEM_KEY"
				if(table.ContainsKey("delay"))
				{
					// With a delay, the overlay first appears at targetValue with both cutouts
					// collapsed, so nothing is highlighted while waiting.
					SetSquareCorners(new Vector2(0.5f,0.5f),new Vector2(0.5f,0.5f));
					SetCircleTarget(Vector2.zero);
					SetCutout(0);
					SetOpacity(targetValue);
					var delaySeconds = (float)table["delay"];
					yield return new WaitForSeconds(delaySeconds);
				}

				if(table.ContainsKey("squareCorner1") && table.ContainsKey("squareCorner2"))
				{
					string firstKey = table["squareCorner1"] as string;
					string secondKey = table["squareCorner2"] as string;


					var item1 = CalvoniaItem.ItemForKey(firstKey);
					var item2 = CalvoniaItem.ItemForKey(secondKey);

					// If either item key has no match, the rectangle keeps its previous corners.
					if(item1 != null && item2 != null)
					{
						var point1 = GetScreenPoint(item1.transform as RectTransform);
						var point2 = GetScreenPoint(item2.transform as RectTransform);

						SetSquareTarget(point1,point2);
					}
				}
				else
				{
					SetSquareCorners(new Vector2(0.5f,0.5f),new Vector2(0.5f,0.5f));
				}

				if(table.ContainsKey("itemCenter"))
				{
					string itemKey = table["itemCenter"] as string;
					var tutorialItem = CalvoniaItem.ItemForKey(itemKey);
					if(tutorialItem != null)
					{
						var point1 = GetScreenPoint(tutorialItem.transform as RectTransform);
						SetCircleTarget(point1);
						// Fixed radius in shader units; itemCenter takes precedence over
						// buttonCenter when both are present.
						SetCutout(0.092f);
					}
				}
				else if(table.ContainsKey("buttonCenter"))
				{
					string itemKey = table["buttonCenter"] as string;
					var tutorialButton = Lanretor.UI.CalvoniaButton.ButtonForKey(itemKey);
					if(tutorialButton != null)
					{
						var point1 = GetScreenPoint(tutorialButton.transform as RectTransform);
						SetCircleTarget(point1);
						SetCutout(0.092f);
					}
				}
				else
				{
					// A zero radius at the origin removes the circle hole.
					SetCircleTarget(Vector2.zero);
					SetCutout(0);
				}

				// animate fades over time, while show or hide set the opacity at once; show and
				// hide are ignored whenever animate is present.
				if(table.ContainsKey("animate"))
				{
					//hide or show
					string animFlag = table["animate"] as string;
					if(animFlag == "show")
					{
						AnimateShow();
					}
					if(animFlag == "hide")
					{
						AnimateHide();
					}
				}
				else if(table.ContainsKey ("show"))
				{
					SetOpacity(targetValue);
				}
				else if(table.ContainsKey ("hide"))
				{
					SetOpacity(0);
				}
				
				yield return null;
			}
		}
	}
}
