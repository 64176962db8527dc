/*
 * Holds one dynamic bone's settings as read-only fields, each set once by the constructor. The
 * root and the exclusions are kept as strings, and damping, elasticity, stiffness, inert and
 * radius each pair a float with an AnimationCurve.
 */
using System.Collections.Generic;
using UnityEngine;

namespace RuneFoxMods.DynamicSkins
{
	public class DynamicBoneData
	{
		internal readonly string m_Root;
		internal readonly float m_Damping;
		internal readonly AnimationCurve m_DampingDistrib;
		internal readonly float m_Elasticity;
		internal readonly AnimationCurve m_ElasticityDistrib;
		internal readonly float m_Stiffness;
		internal readonly AnimationCurve m_StiffnessDistrib;
		internal readonly float m_Inert;
		internal readonly AnimationCurve m_InertDistrib;
		internal readonly float m_Radius;
		internal readonly AnimationCurve m_RadiusDistrib;
		internal readonly float m_EndLength;
		internal readonly Vector3 m_EndOffset;
		internal readonly Vector3 m_Gravity;
		internal readonly Vector3 m_Force;
		internal readonly List<string> m_Exclusions;
		internal readonly DynamicBone.FreezeAxis m_FreezeAxis;

		/// <summary>
		/// Arguments map to the same-named fields in order; the exclusions list is stored by
		/// reference, so later changes by the caller show here.
		/// </summary>
		public DynamicBoneData(string root, float damping, AnimationCurve dampingDistrib, float elasticity, AnimationCurve elasticityDistrib, float stiffness, AnimationCurve stiffnessDistrib, float inert, AnimationCurve inertDistrib, float radius, AnimationCurve radiusDistrib, float endLength, Vector3 endOffset, Vector3 gravity, Vector3 force, List<DynamicBoneColliderData> colliders, List<string> exclusions, DynamicBone.FreezeAxis freezeAxis)
		{
			m_Root = root;
			m_Damping = damping;
			m_DampingDistrib = dampingDistrib;
			m_Elasticity = elasticity;
			m_ElasticityDistrib = elasticityDistrib;
			m_Stiffness = stiffness;
			m_StiffnessDistrib = stiffnessDistrib;
			m_Inert = inert;
			m_InertDistrib = inertDistrib;
			m_Radius = radius;
			m_RadiusDistrib = radiusDistrib;
			m_EndLength = endLength;
			m_EndOffset = endOffset;
			m_Gravity = gravity;
			m_Force = force;
			m_Exclusions = exclusions;
			m_FreezeAxis = freezeAxis;
		}
	}

	/// <summary>
	/// Has no members; it only types the constructor's collider list.
	/// </summary>
	public class DynamicBoneColliderData { }
}
