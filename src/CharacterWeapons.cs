/*
 * Drives a ragdoll character's aim each physics step: while holding a weapon, it pulls the right
 * upper arm toward a target and pushes the upper spine the opposite way. An AI without a weapon
 * may instead make a loose weapon its target for up to three seconds. Whenever the target is
 * missing or its owner has died, GetTarget rescans the scene and picks the closest candidate with
 * FindClosest. The shared fields target, targetParams and findWeapon carry that choice between
 * steps.
 */
using System.Collections.Generic;
using UnityEngine;

public class CharacterWeapons : MonoBehaviour {
	private CharacterParts charParts;
	private CharacterController charControll;
	public bool usedWeapon;
	public Weapon weapon;
	public bool findWeapon;
	public bool useAimJoystick;
	public Transform target;
	private Stick androidJoystickAim;
	public CharacterParams targetParams;
	private float findTimer;
	private List<GameObject> players;
	private List<GameObject> weapons;
	private List<GameObject> unusedWeapons;

	private void Start ()
	{
		androidJoystickAim = GameController.instance.androidJoystickAim;
		charParts = GetComponent<CharacterParts> ();
		charControll = GetComponent<CharacterController> ();
	}

	public void OnDrawGizmos ()
	{
		Gizmos.color = Color.blue;
		if (this.target != null) {
			Gizmos.DrawLine (charParts.head.position, this.target.position);
		}
	}

	public void FixedUpdate ()
	{
		if (charControll.isAI) {
			if (this.usedWeapon) {
				if (this.target != null) {
					// Unit vector from the hand toward the target. For example, with the hand at
					// (0,0,0) and the target at (3,4,0), it is (0.6,0.8,0). The force is applied
					// one unit below the hand along its up axis, so the arm also turns.
					Vector3 direction = -(this.charParts.rightHandUpper.transform.position - this.target.transform.position).normalized;
					this.charParts.rightHandUpper.AddForceAtPosition (direction * 250f, this.charParts.rightHandUpper.transform.position - this.charParts.rightHandUpper.transform.up);
					this.charParts.spineUpper.AddForce (-direction * 255f);
				}
			} else if (this.findWeapon) {
				// Inside FixedUpdate this adds the fixed step. After three seconds the weapon hunt
				// is dropped and the target is cleared, so GetTarget picks again.
				this.findTimer += Time.deltaTime;
				if (this.findTimer >= 3f) {
					this.findTimer = 0f;
					this.target = null;
					this.findWeapon = false;
				}
			}
		} else if (this.usedWeapon) {
			if (!this.useAimJoystick) {
				if (this.target != null) {
					Vector3 direction = -(this.charParts.rightHandUpper.transform.position - this.target.transform.position).normalized;
					this.charParts.rightHandUpper.AddForceAtPosition (direction * 250f, this.charParts.rightHandUpper.transform.position - this.charParts.rightHandUpper.transform.up);
					this.charParts.spineUpper.AddForce (-direction * 255f);
				}
			} else if (this.target != null) {
				Vector3 direction = -(this.charParts.rightHandUpper.transform.position - this.target.transform.position).normalized;
				this.charParts.rightHandUpper.AddForceAtPosition (direction * 250f, this.charParts.rightHandUpper.transform.position - this.charParts.rightHandUpper.transform.up);
				this.charParts.spineUpper.AddForce (-direction * 255f);
			}
		}
		// The dead target is cleared here so the check below retargets in the same step.
		if (this.targetParams != null && this.targetParams.isDeath) {
			this.targetParams = null;
			this.target = null;
		}
		if (this.target == null) {
			this.GetTarget ();
		}
	}

	private void GetTarget ()
	{
		// All three lists are rebuilt on every call from the tags currently in the scene.
		this.unusedWeapons = new List<GameObject> ();
		this.players = new List<GameObject> ();
		this.weapons = new List<GameObject> ();
		this.players.AddRange (GameObject.FindGameObjectsWithTag ("Player"));
		this.weapons.AddRange (GameObject.FindGameObjectsWithTag ("Weapon"));
		for (int i = 0; i < this.weapons.Count; i++) {
			if (!this.weapons [i].GetComponent<Weapon> ().used) {
				this.unusedWeapons.Add (this.weapons [i]);
			}
		}
		// Removes this character, which would otherwise be its own closest match at distance zero.
		GameObject self = this.players.Find (x => x == gameObject);
		if (self != null) {
			this.players.Remove (self);
		}
		// Every Player-tagged object must carry CharacterParams, or this throws.
		this.players.RemoveAll (x => x.GetComponent<CharacterParams> ().isDeath);
		if (charControll.isAI) {
			// With no living opponent there is nothing to aim at; the search is retried next step.
			if (this.players.Count == 0) {
				return;
			}
			if (this.usedWeapon) {
				// target first holds the root object to read CharacterParams, then switches to the
				// head so aiming points there.
				this.target = FindClosest (this.players).transform;
				this.targetParams = target.GetComponent<CharacterParams> ();
				this.target = target.GetComponent<CharacterParts> ().head.transform;
			} else if (Random.Range (0, 10) >= 5 && this.unusedWeapons.Count > 0) {
				this.target = FindClosest (this.unusedWeapons).transform;
				this.findWeapon = true;
			} else {
				this.target = FindClosest (this.players).transform;
				this.targetParams = target.GetComponent<CharacterParams> ();
				this.target = target.GetComponent<CharacterParts> ().head.transform;
			}
		} else {
			// With no opponents left, FindClosest returns null and the resulting exception is
			// caught, leaving target null for the next step.
			try {
				this.target = FindClosest (this.players).transform;
				this.targetParams = target.GetComponent<CharacterParams> ();
				this.target = target.GetComponent<CharacterParts> ().head.transform;
			} catch (System.Exception) {

			}
		}
	}

	public GameObject FindClosest (List<GameObject> objs)
	{
		// Starting distance; an empty list returns null.
		float closestDistance = 1E+09f;
		GameObject result = null;
		for (int i = 0; i < objs.Count; i++) {
			float distance = Vector3.Distance (transform.position, objs [i].transform.position);
			if (distance < closestDistance) {
				closestDistance = distance;
				result = objs [i];
			}
		}
		return result;
	}
}
