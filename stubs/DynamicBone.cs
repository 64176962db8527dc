// Stand-in for DynamicBone, the game's component that swings a bone chain: it holds the settings and simulates nothing.
using System.Collections.Generic;
using UnityEngine;

public class DynamicBone : MonoBehaviour
{
	public enum FreezeAxis
	{
		None,
		X,
		Y,
		Z
	}

	public Transform m_Root;
	public float m_Damping;
	public AnimationCurve m_DampingDistrib;
	public float m_Elasticity;
	public AnimationCurve m_ElasticityDistrib;
	public float m_Stiffness;
	public AnimationCurve m_StiffnessDistrib;
	public float m_Inert;
	public AnimationCurve m_InertDistrib;
	public float m_Radius;
	public AnimationCurve m_RadiusDistrib;
	public float m_EndLength;
	public Vector3 m_EndOffset;
	public Vector3 m_Gravity;
	public Vector3 m_Force;
	public List<Transform> m_Exclusions;
	public FreezeAxis m_FreezeAxis;
}
