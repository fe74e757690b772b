// Stand-in for the LitJson library: the game only imports the namespace and uses nothing from it.
// Compiled into the game's own project, since a namespace that holds no type must be in the same compilation.
namespace LitJson
{
}
