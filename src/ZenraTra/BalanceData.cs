// Imported by Results; its balance values are not used by the built code.
namespace ZenraTra.BalanceData
{
}
