// The GameDataEditor namespace: Building.Production.cs opens it with a using directive but uses none of
// its types, so it is declared here without any.
namespace GameDataEditor
{
}
