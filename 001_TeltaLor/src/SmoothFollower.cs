/*
 * Smooths a moving target. Each Update estimates the target's velocity, blends the follower's
 * velocity toward a predicted point and moves the follower along it. The state is carried from one
 * call to the next.
 */
using UnityEngine;

public class SmoothFollower {
	
	//smoothed target position
	private Vector3 targetPosition;
	
	//position of this smooth follower
	private Vector3 position;
	
	//smoothed target velocity
	private Vector3 velocity;
	
	private float smoothingTime;
	private float prediction;
	
	public SmoothFollower (float smoothingTime)
	{
		this.targetPosition = Vector3.zero;
		this.position = Vector3.zero;
		this.velocity = Vector3.zero;
		this.smoothingTime = smoothingTime;
		this.prediction = 1.0f;
	}
	
	public SmoothFollower (float smoothingTime, float prediction)
	{
		this.targetPosition = Vector3.zero;
		this.position = Vector3.zero;
		this.velocity = Vector3.zero;
		this.smoothingTime = smoothingTime;
		this.prediction = prediction;
	}
	
	public Vector3 Update (Vector3 targetPositionNew, float deltaTime)
	{
		// Velocity is measured from the last target position. The first call after construction
		// compares against zero, so the reset overload can be used to start without a jump.
		Vector3 targetVelocity = (targetPositionNew - targetPosition) / deltaTime;
		targetPosition = targetPositionNew;
		// The blend weight is capped at 1. For example, with deltaTime 0.02 and smoothingTime 0.1,
		// f is 0.2, so 80% of the old velocity is kept.
		float f = System.Math.Min (1.0f, deltaTime / smoothingTime);
		// The follower steers toward where the target is expected to be: its current position plus
		// velocity times prediction.
		velocity = velocity * (1.0f - f) + (targetPosition + targetVelocity * prediction - position) * f;
		position += velocity * deltaTime;

		return position;
	}
	
	public Vector3 Update (Vector3 targetPositionNew, float deltaTime, bool reset)
	{
		// Reset puts the follower on the target and sets velocity to zero, so no smoothing happens
		// on this call.
		if (reset) {
			targetPosition = targetPositionNew;
			position = targetPositionNew;
			velocity = Vector3.zero;

			return position;
		} else {
			return Update (targetPositionNew, deltaTime);
		}
	}
	
	public Vector3 GetPosition ()
	{
		return position;
	}
	
	public Vector3 GetVelocity ()
	{
		return velocity;
	}
}
