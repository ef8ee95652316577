// Statistics.cs imports it and uses nothing from it.
namespace Zalmevel
{
}
