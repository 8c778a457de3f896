using UnityEngine;

public class GameCamera : MonoBehaviour
{
	private Camera cam;
	private Vector3 savePos;
	/// <summary>
	/// savePos is the rest position shifted by shakes; restPos keeps the rest position it eases
	/// back to.
	/// </summary>
	private Vector3 restPos;
	public static GameCamera instance;
	public bool moveToPos;
	public Vector3 movePos;

	private void Awake ()
	{
		instance = this;
		cam = GetComponent<Camera> ();
		savePos = transform.position;
		restPos = savePos;
	}

	public void Update ()
	{
		if (this.moveToPos) {
			transform.position = Vector3.Lerp (transform.position, movePos, Time.deltaTime * 5f);
		} else {
			transform.position = Vector3.Lerp (transform.position, savePos, Time.deltaTime * 5f);
			// The offset decays toward rest while the camera follows it, so a shake fades out
			// smoothly.
			savePos = Vector3.Lerp (savePos, restPos, Time.deltaTime * 5f);
		}
	}

	public void Shake (float amount = 10f)
	{
		// Each axis gets a random offset in [-0.5, 0.5) times amount; with the default 10 that is
		// up to 5 units.
		savePos += new Vector3 (-0.5f + Random.value, -0.5f + Random.value, 0f) * amount;
	}
}
