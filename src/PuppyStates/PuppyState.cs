/*
 * Base state for a puppy. It keeps the Puppy given to its constructor for subclasses and offers
 * empty enter, update and exit hooks to override.
 */
using UnityEngine;

namespace PuppyStates
{
	
	public class PuppyState
	{
		private Puppy m_puppy;

		public PuppyState(Puppy puppy)
		{
			m_puppy = puppy;
		}

		protected Puppy Puppy { get { return m_puppy; } }

		// CONTROL METHODS

		public virtual void OnEnter()                             { }
		public virtual void OnUpdate()                            { }
		public virtual void OnExit()                              { }
	}
}
