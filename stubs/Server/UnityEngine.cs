// Stand-in for the game's server (not the real one): the linked src/RC4.cs imports UnityEngine
// without using it, so an empty namespace lets it compile here.
namespace UnityEngine { }
