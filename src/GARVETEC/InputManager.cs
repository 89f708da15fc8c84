using UnityEngine;

namespace GARVETEC
{
	/// <summary>
	/// Turns mouse button 0 into tap, swipe and drag events; one press yields at most one swipe.
	/// </summary>
	public class InputManager : MonoBehaviour
	{
		public delegate void TapEventHandler(Vector3 position); // declare a delegate which we'll use for the event
		public static event TapEventHandler OnTapDetected; // declare the event using the delegate type
		
		public static void FireEventTapDetected(Vector3 position) // create a method to fire the event from inside this class
		{
			if(OnTapDetected != null)
				OnTapDetected(position); // a null check is used to see if the event has any subscribers before firing it.
		}

		public enum SwipeDirection { None, Up, Down, Left, Right }; // enum to capture the swipe state
		
		public delegate void SwipeEventHandler(SwipeDirection direction); // declare a delegate which we'll use for the event
		public static event SwipeEventHandler OnSwipeDetected; // declare the event using the delegate type
		
		public static void FireEventSwipeDetected(SwipeDirection direction) // create a method to fire the event from inside this class
		{
			if(OnSwipeDetected != null)
				OnSwipeDetected(direction); // a null check is used to see if the event has any subscribers before firing it.
		}


		public float m_comfortZoneVerticalSwipe = 50f;
		public float m_comfortZoneHorizontalSwipe = 50f;
		public float m_minSwipeDistance = 200f;// minimum distance(in pixel) to be covered before swipe is detected
		
		/// <summary>
		/// Kept as Vector2, so the z of mousePosition is dropped and rebuilt as 0 when computing
		/// dragDelta.
		/// </summary>
		private Vector2 m_startPos; // this holds touch position according to screen resolution
		private Vector3 m_prevPos;

		private bool m_isInputValid;

		public delegate void DragEventHandler(Vector3 dragDelta); // declare a delegate which we'll use for the event
		public static event DragEventHandler OnDrag; // declare the event using the delegate type

		public static void FireEventDragDetected(Vector3 dragDelta)
		{
			if(OnDrag != null)
			{
				OnDrag(dragDelta);
			}
		}

		void Update()
		{
			if(Input.GetMouseButtonDown(0)) // if there is any touch
			{
				// A tap fires on every press, before any swipe is known, so listeners get a tap
				// even for presses that become swipes.
				m_startPos = m_prevPos = Input.mousePosition;
				m_isInputValid = true;

				FireEventTapDetected(m_startPos);
			}
			else if(m_isInputValid)
			{
				// Release still runs the swipe check once so a fast flick finishing this frame
				// counts.
				if(Input.GetMouseButton(0) || Input.GetMouseButtonUp(0))
				{
					if(Input.GetMouseButtonUp(0))
					{
						m_isInputValid =false;
					}
					// Measured from the press start, not the previous frame; e.g. start (100,100),
					// now (400,150) gives 304 > 200, a Right swipe.
					var dragDelta = (Input.mousePosition - new Vector3(m_startPos.x, m_startPos.y));
					
					var swipeDistance = dragDelta.magnitude;

					if(swipeDistance > m_minSwipeDistance) // check if the minimum distance has been covered
					{
						var xDistance = Mathf.Abs(dragDelta.x);
						var yDistance = Mathf.Abs(dragDelta.y); // calc distance in both x n y axis
						                
						// Ties go horizontal, since only a strictly larger y distance is vertical.
						if(yDistance > xDistance)//so its Vertical swipe
						{
							if(dragDelta.y > 0)
							{
								// Clearing the flag stops the same press firing further swipes on
								// later frames.
								m_isInputValid = false;
								FireEventSwipeDetected(SwipeDirection.Up);
							}
							
															
							else
							{
								m_isInputValid = false;

								FireEventSwipeDetected(SwipeDirection.Down);
							}
						}
						
						else
						{
							if(dragDelta.x > 0)
							{
								m_isInputValid = false;
								
								FireEventSwipeDetected(SwipeDirection.Right);
							}
							
							else
							{
								m_isInputValid = false;
								
								FireEventSwipeDetected(SwipeDirection.Left);
							}
						}
					}
				}
			}

			// Drag fires every held frame regardless of swipe state, with the per-frame delta, not
			// the total from the start.
			if(Input.GetMouseButton(0))
			{
				var dragDelta = (Input.mousePosition - m_prevPos);
				FireEventDragDetected(dragDelta);
				m_prevPos = Input.mousePosition;
			}
		}
	}
}
