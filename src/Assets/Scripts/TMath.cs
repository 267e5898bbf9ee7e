/*
 * Provides static matrix helpers on Unity's Matrix4x4, plus a wrapper for a random value.
 * Rotations are built from Euler angles in degrees and fill only the upper-left 3x3, while
 * translations fill only the last column. Each helper therefore writes into an identity temp and
 * right-multiplies it onto the caller's matrix.
 */
using System;
using UnityEngine;

// 数学関数クラス
//-----------------------------------------------------------
public class TMath : MonoBehaviour
{
    /// <summary>
    /// Converts degrees to radians, e.g. 90 * DEGTORAD is about 1.5708.
    /// </summary>
    public static float DEGTORAD = 3.1415926535f / 180;

	/// <summary>
	/// UnityEngine.Random.value lies between 0 and 1, both ends included.
	/// </summary>
	public static float Rand()
	{
		float val = UnityEngine.Random.value;
		return( val );
	}
	
    // 行列とベクトルの乗算
    //--------------------------------------------------------
    public static void transformVect(Matrix4x4 mtx, ref Vector3 vect)
    {
        // Applies the top three rows with w = 1, so translation is added, while the bottom row and
        // any perspective divide are ignored. For example, a pure translation of (5,0,0) maps
        // (1,2,3) to (6,2,3).
        float[] tmp = new float[3];

        tmp[0] = vect.x * mtx[0,0] + vect.y * mtx[0,1] + vect.z * mtx[0,2] + mtx[0,3];
        tmp[1] = vect.x * mtx[1,0] + vect.y * mtx[1,1] + vect.z * mtx[1,2] + mtx[1,3];
        tmp[2] = vect.x * mtx[2,0] + vect.y * mtx[2,1] + vect.z * mtx[2,2] + mtx[2,3];

        vect.x = tmp[0];
        vect.y = tmp[1];
        vect.z = tmp[2];
    }

	public static void setRotationMatrixX(ref Matrix4x4 m, float rot)
	{
		Matrix4x4 temp = Matrix4x4.identity;
		setRotationDegrees(ref temp, new Vector3(rot, 0.0f, 0.0f));
		// Right-multiplying means the new rotation acts on points before the transform already
		// held in m.
		m = m * temp;
	}

	public static void setRotationMatrixY(ref Matrix4x4 m, float rot)
	{
		Matrix4x4 temp = Matrix4x4.identity;
		setRotationDegrees(ref temp, new Vector3(0.0f, rot, 0.0f));
		m = m * temp;
	}

	public static void setTranslationMatrix(ref Matrix4x4 m, float X, float Y, float Z)
	{
		Matrix4x4 temp = Matrix4x4.identity;
		setTranslation(ref temp, new Vector3(X, Y, Z));
		m = m * temp;
	}

	public static void setTranslation(ref Matrix4x4 M, Vector3 translation)
	{
		M[0, 3] = translation.x;
		M[1, 3] = translation.y;
		M[2, 3] = translation.z;
	}

	public static void setRotationDegrees(ref Matrix4x4 m, Vector3 rotation)
	{
		setRotationRadians(ref m, rotation * TMath.DEGTORAD);
	}

	public static void setRotationRadians(ref Matrix4x4 M, Vector3 rotation)
	{
		// Builds Rz(z) * Ry(y) * Rx(x), so for column vectors the X rotation applies first.
		// Entries outside the 3x3 keep their previous values.
		float cr = Mathf.Cos(rotation.x);
		float sr = Mathf.Sin(rotation.x);
		float cp = Mathf.Cos(rotation.y);
		float sp = Mathf.Sin(rotation.y);
		float cy = Mathf.Cos(rotation.z);
		float sy = Mathf.Sin(rotation.z);

		M[0,0] = cp*cy;
		M[1,0] = cp*sy;
		M[2,0] = -sp;

		float srsp = sr*sp;
		float crsp = cr*sp;

		M[0,1] = srsp*cy-cr*sy;
		M[1,1] = srsp*sy+cr*cy;
		M[2,1] = sr*cp;

		M[0,2] = (crsp*cy+sr*sy);
		M[1,2] = (crsp*sy-sr*cy);
		M[2,2] = cr*cp;
	}
}
