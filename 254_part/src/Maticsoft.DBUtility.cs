// Maticsoft.DBUtility (a DbHelperSQL library) is named by a using directive only; nothing from it is called.
namespace Maticsoft.DBUtility
{
}
