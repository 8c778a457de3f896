/*
 * Keeps a ragdoll's eleven trunk and limb rigidbodies in a fixed order, records their starting
 * local pose once, and can ease them back to it. Awake fills the transforms list and the saved
 * arrays with matching indexes. Reset switches the easing on, FixedUpdate applies it every physics
 * step, and StopReset switches it off. GetTransforms reports the same eleven bodies, in the same
 * order, as world-space snapshots.
 */
using System.Collections.Generic;
using UnityEngine;

public class CharacterParts : MonoBehaviour {
   
    //Spine
    [Header("Spine")]
    public Rigidbody2D spineUpper;
    public Rigidbody2D spineLower;
    //Head
    [Header("Head")]
    public Rigidbody2D head;
    //Left Arm
    [Header("Left Hand")]
    public Transform leftHand;
    public Rigidbody2D leftHandUpper;
    public Rigidbody2D leftHandLower;
    //Right Arm
    [Header("Right Hand")]
    public Transform rightHand;
    public Rigidbody2D rightHandUpper;
    public Rigidbody2D rightHandLower;
    //Left Leg
    [Header("Left Leg")]
    public Transform leftLeg;
    public Rigidbody2D leftLegUpper;
    public Rigidbody2D leftLegLower;
    //Right Leg
    [Header("Right Leg")]
    public Transform rightLeg;
    public Rigidbody2D rightLegUpper;
    public Rigidbody2D rightLegLower;
    //Other:
    [Header("Other:")]
    public SpriteRenderer healthSprite;
    private Vector3[] lastData;
    //Save
    private Vector3[] savePosData ;
    private Vector3[] saveRotData ;
    private bool isReset;

    /// <summary>
    /// Awake appends to this list, so any entries already serialized in it come first and are saved
    /// too; the saved arrays are sized from the final count.
    /// </summary>
    public List<Transform> transforms = new List<Transform>();

    private void Awake()
    {
        transforms.Add(spineUpper.transform);
        transforms.Add(spineLower.transform);
        transforms.Add(head.transform);
        transforms.Add(leftHandUpper.transform);
        transforms.Add(leftHandLower.transform);
        transforms.Add(rightHandUpper.transform);
        transforms.Add(rightHandLower.transform);
        transforms.Add(leftLegUpper.transform);
        transforms.Add(leftLegLower.transform);
        transforms.Add(rightLegUpper.transform);
        transforms.Add(rightLegLower.transform);

        savePosData = new Vector3[transforms.Count];
        saveRotData = new Vector3[transforms.Count];
        for (int i = 0; i < transforms.Count; i++)
        {
            savePosData[i] = transforms[i].localPosition;
            saveRotData[i] = transforms[i].localEulerAngles;
        }
    }

    public void FixedUpdate()
    {
        if (isReset)
        {
            for (int i = 0; i < transforms.Count; i++)
            {
                var curTransform = transforms[i];
                // Inside FixedUpdate, Time.deltaTime is the fixed step, so with a 0.02 s step the
                // factor is 0.1 and each step closes 10% of the remaining gap: after ten steps
                // about 65% (1 - 0.9^10) is covered. The pose keeps approaching the saved one but
                // never lands on it exactly.
                curTransform.localPosition = Vector3.Lerp(curTransform.localPosition, savePosData[i], Time.deltaTime * 5);
                // The rotation eases along the short way, so going from 350 to 10 turns through 0
                // degrees, 20 in all.
                curTransform.localRotation = Quaternion.Lerp(curTransform.localRotation, Quaternion.Euler(saveRotData[i]), Time.deltaTime * 5);
            }
        }
    }

    public Vector3[] GetTransforms()
    {
        // Each entry packs world x and y from Rigidbody2D.position into x and y, and the body's
        // rotation in degrees into z. The order matches the transforms list, from spine upper at 0
        // to right leg lower at 10. These are world values, unlike the local pose saved in Awake.
        Vector3[]data = new Vector3[11];
        data[0] = new Vector3(spineUpper.position.x, spineUpper.position.y, spineUpper.rotation);
        data[1] = new Vector3(spineLower.position.x, spineLower.position.y, spineLower.rotation);
        data[2] = new Vector3(head.position.x, head.position.y, head.rotation);

        data[3] = new Vector3(leftHandUpper.position.x, leftHandUpper.position.y, leftHandUpper.rotation);
        data[4] = new Vector3(leftHandLower.position.x, leftHandLower.position.y, leftHandLower.rotation);

        data[5] = new Vector3(rightHandUpper.position.x, rightHandUpper.position.y, rightHandUpper.rotation);
        data[6] = new Vector3(rightHandLower.position.x, rightHandLower.position.y, rightHandLower.rotation);

        data[7] = new Vector3(leftLegUpper.position.x, leftLegUpper.position.y, leftLegUpper.rotation);
        data[8] = new Vector3(leftLegLower.position.x, leftLegLower.position.y, leftLegLower.rotation);

        data[9] = new Vector3(rightLegUpper.position.x, rightLegUpper.position.y, rightLegUpper.rotation);
        data[10] = new Vector3(rightLegLower.position.x, rightLegLower.position.y, rightLegLower.rotation);
        return data;
    }


    public void Reset()
    {
        // Easing runs every physics step until StopReset is called; nothing here turns it off when
        // the pose is reached.
        isReset = true;
    }

    public void StopReset()
    {
        isReset = false;
    }

}
