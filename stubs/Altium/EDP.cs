// Stand-in for Altium Designer's EDP API: the pin electrical types only.
namespace EDP
{
    public enum TPinElectrical
    {
        eElectricInput,
        eElectricIO,
        eElectricOutput,
        eElectricOpenCollector,
        eElectricPassive,
        eElectricHiZ,
        eElectricOpenEmitter,
        eElectricPower
    }
}
