// Stand-in for the engine's standard-asset camera script SmoothFollow: keeps its camera `distance`
// behind and `height` above the target, eased by the dampings, looking at the target.
using UnityEngine;

public class SmoothFollow : MonoBehaviour
{
	public Transform target;
	public float distance = 10, height = 5, heightDamping = 2, rotationDamping = 3;

	public void LateUpdate()
	{
		if (!target)
			return;
		float yaw = Mathf.LerpAngle(transform.eulerAngles.y, target.eulerAngles.y, rotationDamping * Time.deltaTime);
		float y = Mathf.Lerp(transform.position.y, target.position.y + height, heightDamping * Time.deltaTime);
		Vector3 position = target.position - Quaternion.Euler(0, yaw, 0) * Vector3.forward * distance;
		position.y = y;
		transform.position = position;
		transform.LookAt(target.position, Vector3.up);
	}
}
