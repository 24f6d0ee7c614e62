/*
 * Empty MonoBehaviour base shared by the Android and iOS wrapper subclasses.
 */
using UnityEngine;

public class WrapperBase : MonoBehaviour {
}
