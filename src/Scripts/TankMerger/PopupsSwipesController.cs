using UnityEngine;
using UnityEngine.EventSystems;

namespace TankMerger
{
	// Lets the player swipe the top closable popup away. It sits on a parent of the popups,
	// so that drags that start on a popup reach it.
	public class PopupsSwipesController : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
	{
		private static PopupsSwipesController instance;

		private GameObject swipingPanel;
		private bool anySwipeDirection = true;

		private bool swiping;
		private Vector3 panelStartPosition;
		private Vector2 dragStartPosition;
		private float dragStartTime;

		public static bool IsSwipingAwayEnabledForCurrentPopup()
		{
			return instance != null && instance.swipingPanel != null && instance.swipingPanel.activeInHierarchy;
		}

		private void Awake()
		{
			instance = this;
		}

		public void SetSwipingPanel(GameObject panel)
		{
			swipingPanel = panel;
		}

		// Popups with a vertical scrolling area can only be swiped away sideways
		public void EnableAnySwipeDirection(bool value)
		{
			anySwipeDirection = value;
		}

		public void OnBeginDrag(PointerEventData eventData)
		{
			if (!IsSwipingAwayEnabledForCurrentPopup() || !GameController.GetInstance().GetGameplayConfig().outsideClickOrSwipeDisablesPopups)
			{
				return;
			}

			swiping = true;
			panelStartPosition = swipingPanel.transform.position;
			dragStartPosition = eventData.position;
			dragStartTime = Time.realtimeSinceStartup;
		}

		public void OnDrag(PointerEventData eventData)
		{
			if (!swiping || swipingPanel == null)
			{
				return;
			}

			swipingPanel.transform.position = panelStartPosition + (Vector3)GetSwipe(eventData);
		}

		public void OnEndDrag(PointerEventData eventData)
		{
			if (!swiping || swipingPanel == null)
			{
				swiping = false;
				return;
			}

			swiping = false;
			swipingPanel.transform.position = panelStartPosition;

			// velocity in pixels per second of the 1080x1920 reference screen
			float distance = GetSwipe(eventData).magnitude / Utils.GetScreenSizeDelta().x;
			float time = Mathf.Max(Time.realtimeSinceStartup - dragStartTime, 0.01f);
			if (distance / time >= GameController.GetInstance().GetGameplayConfig().minimumSwipeVelocityThreshold)
			{
				swipingPanel = null;
				PopupsManager.GetInstance().HideTopClosablePopup();
			}
		}

		private Vector2 GetSwipe(PointerEventData eventData)
		{
			Vector2 swipe = eventData.position - dragStartPosition;
			if (!anySwipeDirection)
			{
				swipe.y = 0;
			}
			return swipe;
		}
	}
}
