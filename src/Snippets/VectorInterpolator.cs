/*
 * Moves a 2D point from where it is now to a target over a set time along an easing curve. Callers
 * set a target, then advance the point each frame with the elapsed seconds.
 */
using Microsoft.Xna.Framework;

namespace Snippets
{
	class VectorInterpolator
	{
		private Vector2 startPosition = new Vector2(0, 0);
		private Vector2 targetPosition = new Vector2(0, 0);
		public Vector2 currentPosition = new Vector2(0, 0);

		double currentTime;
		double totalTime;

		/// <summary>
		/// Starting from the current position lets a change of target mid-glide continue smoothly.
		/// A duration of zero snaps to the target on the next updateD.
		/// </summary>
		public void setNewTargetD(Vector2 newPos,double totalTime)
		{
			startPosition = currentPosition;
			targetPosition = newPos;
			currentTime = 0;
			this.totalTime = totalTime;
		}

		public bool isAtTarget()
		{
			return currentPosition == targetPosition;
		}

		public Vector2 getTarget()
		{
			return targetPosition;
		}

		public void updateD(double secondsThisFrame)
		{
			currentTime += secondsThisFrame;
			// Landing exactly on the target is what makes the exact equality in isAtTarget become
			// true.
			if (currentTime >= totalTime)
			{
				currentPosition = targetPosition;
				return;
			}
			float step = InterpolatorFunc.fastStartStep((float)(currentTime / totalTime));
			float x = Lerp.lerp(startPosition.X, targetPosition.X, step);
			float y = Lerp.lerp(startPosition.Y, targetPosition.Y, step);
			currentPosition = new Vector2(x, y);
		}
	}
}
