/*
 * Maps a point drawn on the canvas into 3D space. The canvas range is normalised, then scaled to
 * the min–max box and moved by the matrix.
 */
using UnityEngine;

public class DrawArea3D : DrawArea {
	
	public Matrix4x4 matrix;
	
	public DrawArea3D(Vector3 min, Vector3 max, Matrix4x4 matrix) : base(min, max) {
		this.matrix = matrix;
	}
	
	public override Vector3 Point(Vector3 p) {
		// For example, a canvas from 0 to 100 and p.x = 50 gives 0.5, which lands halfway between
		// min.x and max.x. z is passed through before scaling.
		return matrix.MultiplyPoint3x4(Vector3.Scale(new Vector3((p.x - canvasMin.x)/(canvasMax.x - canvasMin.x), (p.y - canvasMin.y)/(canvasMax.y - canvasMin.y), p.z), (this.max - this.min)) + this.min); 
	}
}
