namespace PuppyStates
{
	/// <summary>
	/// The puppy waits for its next command. The ready flag is left as the finished command set it.
	/// </summary>
	public class IdleState : PuppyState
	{
		public IdleState(Puppy puppy)
			: base(puppy)
		{
		}

		/// <summary>
		/// The animator is brought back in step with the hover flag, whatever the last command did.
		/// </summary>
		public override void OnEnter()
		{
			base.OnEnter();
			if (Puppy.Animator != null)
			{
				Puppy.Animator.SetBool("isHovering", Puppy.Hovering);
			}
		}
	}
}
