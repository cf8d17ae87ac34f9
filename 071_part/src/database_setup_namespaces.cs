// Namespaces that database_setup.aspx.cs names in using directives only; nothing from them is called.
namespace UserInfoNameSpace
{
}
namespace TabPageNameSpace
{
}
namespace GenerateKeyIDNameSpace
{
}
