using UnityEngine;

public class CarUtils : DRAVATROSingleManager<CarUtils>
{
    public GameObject CreateReplayCar(GameObject original, string carNodeName)
    {
        return null;
    }
}
