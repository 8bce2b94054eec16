/*
 * Defines three registration user kinds; FPI_INDIVIDUAL has value 0 and is the default.
 */
namespace SELVOTEC.DTOs.Registration
{
    public enum UserAsType
    {
        FPI_INDIVIDUAL,
        FPI_NONINDIVIDUAL,
        GLOBAL_CUSTODIAN
    }
}
