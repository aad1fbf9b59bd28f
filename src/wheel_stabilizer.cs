/*
 * Acts as an anti-roll bar for one axle. Each physics step it measures how far each wheel's
 * suspension is extended and pushes the two sides in opposite directions in proportion to the
 * difference. Start also shifts the rigidbody's centre of mass by the configured offsets.
 */
using UnityEngine;

public class wheel_stabilizer : MonoBehaviour {


	public WheelCollider wheell, wheelr;
	public float center_mass_y, center_mass_z;
	public float anti_roll = 16000.0F;
	// Use this for initialization
	void Start () {
		GetComponent<Rigidbody>().centerOfMass += new Vector3(0,center_mass_y,center_mass_z);

	}
	
	// FixedUpdate is called once per physics step, so the forces do not follow the frame rate
	void FixedUpdate () {
		WheelHit hit;
		float travelL = 1.0F;
		float travelR = 1.0F;

		bool groundedL = wheell.GetGroundHit(out hit);
		if (groundedL)
		{
			Vector3 wl = wheell.transform.InverseTransformPoint(hit.point);
			// Travel is the suspension's extension as a fraction of its range; a wheel off the
			// ground keeps 1.
			travelL = (-wl.y - wheell.radius) / wheell.suspensionDistance;
		}

		bool groundedR = wheelr.GetGroundHit(out hit);
		if (groundedR)
		{
			Vector3 wr = wheelr.transform.InverseTransformPoint(hit.point);
			travelR = (-wr.y - wheelr.radius) / wheelr.suspensionDistance;
		}

		// For example, travelL 0.6 and travelR 0.4 give 0.2 * 16000 = 3200, so the more extended
		// left side is pushed down and the right side pushed up. Only grounded wheels receive a
		// force.
		var antiRollForce = (travelL - travelR) * anti_roll;

		if (groundedL)
			GetComponent<Rigidbody>().AddForceAtPosition(wheell.transform.up* -antiRollForce,
				wheell.transform.position);

		if(groundedR)
			GetComponent<Rigidbody>().AddForceAtPosition(wheelr.transform.up* antiRollForce,
				wheelr.transform.position);
	}
}
