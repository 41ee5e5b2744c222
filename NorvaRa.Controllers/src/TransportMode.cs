namespace NorvaRa.Controllers
{
    /// <summary>
    /// An e-way bill's mode of transport as the e-way bill page lists it (1 Road, 2 Rail, 3 Air, 4
    /// Ship, 5 in transit).
    /// </summary>
    public enum TransportMode
    {
        Road = 1,
        InTransit = 5
    }
}
