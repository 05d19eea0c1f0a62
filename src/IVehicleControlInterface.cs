/// <summary>
/// Declares one query, GetDistanceMeters, which returns a float.
/// </summary>
public interface IVehicleControlInterface
{
    float GetDistanceMeters();
}
