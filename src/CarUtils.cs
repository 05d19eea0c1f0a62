using UnityEngine;

public class CarUtils : DRAVATROSingleManager<CarUtils>
{
    /// <summary>
    /// A new car at the original's pose that a GhostVehicleController drives; its CarController
    /// measures its speed but records nothing, and its collider lets trigger zones see it. It is made
    /// inactive: ReplayManager enables only the cars it keeps.
    /// </summary>
    public GameObject CreateReplayCar(GameObject original, string carNodeName)
    {
        GameObject car = new GameObject(carNodeName);
        car.SetActive(false);
        car.transform.position = original.transform.position;
        car.transform.rotation = original.transform.rotation;
        car.AddComponent<Collider>();
        car.AddComponent<GhostVehicleController>();
        car.AddComponent<CarController>().RecordEnabled = false;
        return car;
    }
}
