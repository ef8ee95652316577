// Statistics.cs imports the namespace Zalmevel but uses nothing from it; declaring it is enough.
namespace Zalmevel
{
}
