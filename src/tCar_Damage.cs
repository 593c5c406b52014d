/*
 * Damages a car by denting its meshes from collision contacts. OnCollisionEnter and
 * OnCollisionStay pass contacts to ProcessContacts, which sorts them into impacts, summed into the
 * m_sum fields, and drags, smoothed by ProcessDrags. Each frame, Update has ProcessImpacts flush
 * those sums at randomized intervals, then dents every mesh in DeformMeshes with a scaled velocity
 * and adds its magnitude to total_damage. Awake must store the undamaged vertices first, since
 * DeformMesh limits each dent against them and Restore writes them back.
 */
using UnityEngine;

public class tCar_Damage : MonoBehaviour
{
	public float impactThreeshold = 0.6f; 
	public float impactInterval = 0.2f; 
	public float impactIntervalRandom = 0.4f; 
	public float impactMinSpeed = 2.0f; 

	public bool autoBounce = false; 

	public MeshFilter[] DeformMeshes; 

	public float minForce = 1.0f;
	public float multiplier = 0.1f;
	public float deformRadius = 1.0f;
	public float deformNoise = 0.1f;
	public float deformNodeRadius = 0.5f;
	public float maxDeform = 0.5f;
	public float maxNodeRotationStep = 10.0f;
	public float maxNodeRotation = 14.0f;
	public float bounceSpeed = 0.1f;
	public float bounceThreshold = 0.002f;
	public bool showRepairingLabel = true;

	public Vector3 localImpactPosition = Vector3.zero; 

	[HideInInspector] 
	public Vector3 localImpactVelocity = Vector3.zero; 
	[HideInInspector] 
	public bool localImpactSoftSurface = false; 
	[HideInInspector] 
	public Vector3 localDragPosition = Vector3.zero; 
	[HideInInspector] 
	public Vector3 localDragVelocity = Vector3.zero; 
	[HideInInspector] 
	public bool localDragSoftSurface = false; 
	[HideInInspector] 
	public Vector3 localDragPositionDiscrete = Vector3.zero; 
	[HideInInspector] 
	public Vector3 localDragVelocityDiscrete = Vector3.zero; 

	private int m_sumImpactCount = 0; 
	private int m_sumImpactCountSoft = 0; 
	private float m_lastImpactTime = 0; 
	private Vector3 m_sumImpactPosition = Vector3.zero; 
	private Vector3 m_sumImpactVelocity = Vector3.zero;
	public float total_damage;
	
	private VertexData[] m_meshData;
	
	private void Awake()
	{
		// Reading MeshFilter.mesh gives each filter its own mesh instance, so the vertices stored
		// here are the undamaged baseline for later clamping and Restore.
		m_meshData = new VertexData[DeformMeshes.Length];
		
		for (int I = 0; I < DeformMeshes.Length; I++) {
			m_meshData[I] = new VertexData();
			m_meshData[I].permaVerts = DeformMeshes[I].mesh.vertices;
		}
		
		// With no impacts summed yet, these calls only zero the impact and discrete drag fields.
		ProcessImpacts ();
		ProcessDrags (Vector3.zero, Vector3.zero, false);

	}

	private void OnDestroy()
	{
		// The mesh copies Awake made are this car's own.
		for (int I = 0; I < DeformMeshes.Length; I++) {
			Destroy (DeformMeshes[I].mesh);
		}
	}

	private void Update()
	{
		ProcessImpacts ();
		// A zero drag velocity makes the drag velocity decay each frame, so drags fade unless
		// contacts keep refreshing them.
		ProcessDrags (Vector3.zero, Vector3.zero, false);

		Vector3 deformVelocity = Vector3.zero;
		Vector3 deformPosition = localImpactPosition;
		
		int I;
		// Impacts take priority over drags; with minForce 1, a 10 m/s impact is scaled by 0.1 *
		// 0.2 to a deform velocity of magnitude 0.2.
		if (localImpactVelocity.sqrMagnitude > minForce * minForce) {
			deformVelocity = transform.TransformDirection (localImpactVelocity) * multiplier * 0.2f;
		} else if (localDragVelocityDiscrete.sqrMagnitude > minForce * minForce) {
			deformVelocity = transform.TransformDirection (localDragVelocityDiscrete) * multiplier * .01f;
			deformPosition = localDragPositionDiscrete;
		} 
		if (deformVelocity.sqrMagnitude > 0) {
			Vector3 deformPoint = transform.TransformPoint (deformPosition);

			total_damage += deformVelocity.magnitude;
			
			for (I = 0; I < DeformMeshes.Length; I++) {
				// The velocity is turned into world space because DeformMesh converts it into each
				// mesh's own local space.
				DeformMesh (DeformMeshes[I].mesh, m_meshData[I].permaVerts, DeformMeshes[I].transform, deformPoint, deformVelocity);
			}

		} 

	}
	
	void DeformMesh(Mesh mesh, Vector3[] originalMesh, Transform localTransform, Vector3 contactPoint, Vector3 contactForce) {
		Vector3[] Verts = mesh.vertices;

		float sqrRadius = deformRadius * deformRadius;
		float sqrMaxDeform = maxDeform * maxDeform;
		Vector3 localPoint = localTransform.InverseTransformPoint (contactPoint);
		Vector3 localForce = localTransform.InverseTransformDirection (contactForce);
		for (int I = 0; I < Verts.Length; I++) {
			float sqrMagnitude;
			// Falloff is linear: with deformRadius 1, a vertex 0.25 away moves by 0.75 of the
			// force, plus random noise.
			if ((sqrMagnitude = (localPoint - Verts[I]).sqrMagnitude) < sqrRadius) {
				Verts [I] += localForce * (deformRadius - Mathf.Sqrt (sqrMagnitude)) / deformRadius + Random.onUnitSphere * deformNoise;
				Vector3 deform = Verts [I] - originalMesh[I];
				// Offset is measured from the stored baseline, so repeated hits cannot push a
				// vertex past maxDeform; an offset of 0.8 with maxDeform 0.5 is cut back to 0.5 in
				// the same direction.
				if (deform.sqrMagnitude > sqrMaxDeform) {
					Verts[I] = originalMesh[I] + deform.normalized * maxDeform;					
				}
			}
		}
		
		mesh.vertices = Verts;
		mesh.RecalculateNormals ();
		mesh.RecalculateBounds ();
	}
	
	/// <summary>
	/// Applies a force directly, without the multiplier scaling or the total_damage update that
	/// Update uses.
	/// </summary>
	public void DeformHood(Vector3 point, Vector3 force) {
		for (int I = 0; I < DeformMeshes.Length; I++) {
			DeformMesh (DeformMeshes[I].mesh, m_meshData[I].permaVerts, DeformMeshes[I].transform, point, force);
		}
	}
	
	private void ProcessImpacts() {
		bool intervalEllapsed = 
				(Time.time - m_lastImpactTime >= impactInterval);

		// Samples summed over the interval are flushed together; position is averaged but velocity
		// stays a sum.
		if (intervalEllapsed && m_sumImpactCount > 0) {
			localImpactPosition = m_sumImpactPosition / m_sumImpactCount;
			localImpactVelocity = m_sumImpactVelocity;
			// Integer halving means a majority: with 3 samples, 2 must be soft.
			localImpactSoftSurface = (m_sumImpactCountSoft > m_sumImpactCount / 2);

			localDragPositionDiscrete = localDragPosition;
			localDragVelocityDiscrete = localDragVelocity;

			m_sumImpactCount = 0;
			m_sumImpactCountSoft = 0;
			m_sumImpactPosition = Vector3.zero;
			m_sumImpactVelocity = Vector3.zero;
			// With interval 0.2 and random 0.4, the next flush comes 0.12 to 0.28 seconds after
			// this one.
			m_lastImpactTime = Time.time + impactInterval * 
									Random.Range(-impactIntervalRandom, 
												 impactIntervalRandom);
		}
		else  {
			localImpactPosition = Vector3.zero;
			localImpactVelocity = Vector3.zero;
			localDragVelocityDiscrete = Vector3.zero;
		}
	}

	private void ProcessDrags(Vector3 dragPosition, 
							  Vector3 dragVelocity, 
							  bool dragSoftSurface) {
		// Lerp at 10 * deltaTime moves about a sixth of the way per frame at 60 fps.
		if (dragVelocity.sqrMagnitude > 1.0e-3f) {
			localDragPosition = Vector3.Lerp(localDragPosition, 
											 dragPosition, 
											 10.0f * Time.deltaTime);
			localDragVelocity = Vector3.Lerp(localDragVelocity, 
											 dragVelocity, 
											 20.0f * Time.deltaTime);
			localDragSoftSurface = dragSoftSurface;
		}
		// reset drag velocity if not updated
		else {
			localDragVelocity = Vector3.Lerp(localDragVelocity, 
											 Vector3.zero, 
											 10.0f * Time.deltaTime);
		}
	}

	private void ProcessContacts(Collision col, bool forceImpact) {
		int contactCount = 0;
		int contactSoftCount = 0;
		Vector3 contactPositionSum = Vector3.zero;
		Vector3 contactVelocitySum = Vector3.zero;

		int dragCount = 0;
		int dragSoftCount = 0;
		Vector3 dragPositionSum = Vector3.zero;
		Vector3 dragVelocityVecSum = Vector3.zero;

		float sqrImpactMinSpeed = impactMinSpeed * impactMinSpeed;

		foreach (ContactPoint p in col.contacts) {
			Collider myCollider    = p.thisCollider;
			Collider otherCollider = p.otherCollider;

			// Ensures myCollider belongs to this car, whichever side Unity reported it on.
			if (myCollider == null || 
				myCollider.attachedRigidbody != rigidbody) {
				myCollider    = p.otherCollider;
				otherCollider = p.thisCollider;
			}

			// Wheel contacts with the ground are not damage, so they are skipped.
			if (myCollider.GetType() != typeof(WheelCollider) &&
			    otherCollider.GetType() != typeof(WheelCollider)
			    )
			{

				Vector3 contactPointVelocity = rigidbody.GetPointVelocity(p.point);
				// check for relative velocity
				if (otherCollider && otherCollider.attachedRigidbody) {
					contactPointVelocity -= 
						otherCollider.attachedRigidbody.GetPointVelocity(p.point);
				}
				float contactNormalSpeed = Vector3.Dot(contactPointVelocity, p.normal);

				// Entry contacts count as impacts on relative speed alone once it exceeds
				// impactMinSpeed; other contacts must beat the normal speed threshold.
				if (contactNormalSpeed < -impactThreeshold ||
				    (forceImpact && col.relativeVelocity.sqrMagnitude > sqrImpactMinSpeed))
				{
					contactCount++;
					contactPositionSum += p.point;
					contactVelocitySum += col.relativeVelocity;


					if (otherCollider && !IsHardSurface(otherCollider)) {
						contactSoftCount++;
					}
				}
				else if (contactNormalSpeed < impactThreeshold) {
					dragCount++;
					dragPositionSum += p.point;
					dragVelocityVecSum += contactPointVelocity;
					
					if (otherCollider && !IsHardSurface(otherCollider)) {
						dragSoftCount++;
					}
				}
			}
		}

		if (contactCount > 0) {
			contactPositionSum /= contactCount;
			contactVelocitySum /= contactCount;
			
			// Each collision callback adds one averaged sample, in the car's local space.
			m_sumImpactCount++;
			m_sumImpactPosition += transform.InverseTransformPoint(contactPositionSum); 
			m_sumImpactVelocity += transform.InverseTransformDirection(contactVelocitySum); 
			
			if (contactSoftCount > contactCount / 2) {
				m_sumImpactCountSoft++;
			}
		}
		if (dragCount > 0) {
			dragPositionSum /= dragCount;
			dragVelocityVecSum /= dragCount;
			
			ProcessDrags(transform.InverseTransformPoint(dragPositionSum), 
						 transform.InverseTransformDirection(dragVelocityVecSum),
						 (dragSoftCount > dragCount / 2));
		}
	}

	private void OnCollisionEnter(Collision collision) {
		ProcessContacts(collision, true);
	}

	private void OnCollisionStay(Collision collision) {
		ProcessContacts(collision, false);
	}

	/// <summary>
	/// Log scale keeps the sign: 9 becomes ln 10, about 2.30.
	/// </summary>
	private static float Lin2Log(float value) {
		return Mathf.Log(Mathf.Abs(value) + 1.0f) * Mathf.Sign(value);
	}

	private static Vector3 Lin2Log(Vector3 value) {
		// Keeps the direction while shortening the vector to the log of its length.
		return Vector3.ClampMagnitude(value, Lin2Log(value.magnitude));
	}

	private static bool IsHardSurface(Collider col) {
		// A collider without a physic material, or on a rigidbody, counts as hard.
		return  col.sharedMaterial == null || col.attachedRigidbody != null;
	}

	private static bool IsStaticSurface(Collider col) {
		return col.attachedRigidbody == null;
	}

	public void Restore() {
				for (int i=0; i<DeformMeshes.Length; i++) {
						// Skips meshes whose baseline was never stored.
						if (m_meshData [i].permaVerts != null) {
								DeformMeshes [i].mesh.vertices = m_meshData [i].permaVerts;
								DeformMeshes [i].mesh.RecalculateNormals ();
								DeformMeshes [i].mesh.RecalculateBounds ();
						}
				}
		}

}

public class VertexData {
	public Vector3[] permaVerts;
}
