// Stand-in for the car-physics asset (the RCC_ classes): no physics. The car reports the speed and
// drift angle that host/ or a test gives it, as its physics would, and the customization calls set
// what they name on the car they are given.
using UnityEngine;

public class RCC_CarControllerV3 : MonoBehaviour
{
    public float speed, driftAngle;
    public bool driftingNow, engineRunning;
    public float frontSuspensionTargetPos, rearSuspensionTargetPos, frontCamber, rearCamber;
    public GameObject wheel;

    public void KillOrStartEngine()
    {
        engineRunning = !engineRunning;
    }
}

public static class RCC_Customization
{
    public static void SetFrontSuspensionsTargetPos(RCC_CarControllerV3 car, float targetPosition) { car.frontSuspensionTargetPos = targetPosition; }
    public static void SetRearSuspensionsTargetPos(RCC_CarControllerV3 car, float targetPosition) { car.rearSuspensionTargetPos = targetPosition; }
    public static void SetFrontCambers(RCC_CarControllerV3 car, float camber) { car.frontCamber = camber; }
    public static void SetRearCambers(RCC_CarControllerV3 car, float camber) { car.rearCamber = camber; }
    public static void ChangeWheels(RCC_CarControllerV3 car, GameObject wheel) { car.wheel = wheel; }
}

/// <summary>The wheels a car can be fitted with: an asset, kept across scenes.</summary>
public class RCC_ChangableWheels
{
    [System.Serializable]
    public class ChangableWheels
    {
        public GameObject wheel;
    }

    public static readonly RCC_ChangableWheels Instance = new RCC_ChangableWheels();
    public ChangableWheels[] wheels;
}

public class RCC_Camera : MonoBehaviour
{
    public enum CameraMode { TPS, WHEEL }
    public CameraMode cameraMode;
}

public class RCC_Recorder
{
    public enum Mode { Neutral, Play, Record }
    public Mode mode;
    public void Record() { mode = Mode.Record; }
    public void Play() { mode = Mode.Play; }
}

/// <summary>Belongs to the loaded scene: a new scene gets a new one.</summary>
public class RCC_SceneManager : MonoBehaviour
{
    static RCC_SceneManager instance;
    public RCC_CarControllerV3 activePlayerVehicle;
    public RCC_Recorder recorder = new RCC_Recorder();

    public static RCC_SceneManager Instance
    {
        get
        {
            if (instance == null || instance.gameObject.destroyed)
                instance = new GameObject("RCCSceneManager").AddComponent<RCC_SceneManager>();
            return instance;
        }
    }
}

public class RCC_Settings
{
    public enum MobileController { TouchScreen, Gyro, SteeringWheel }
    public static readonly RCC_Settings Instance = new RCC_Settings();
    public MobileController mobileController;
}

public static class RCC
{
    public static void SetMobileController(RCC_Settings.MobileController mobileController)
    {
        RCC_Settings.Instance.mobileController = mobileController;
    }
}
