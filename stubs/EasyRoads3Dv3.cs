// Stand-in for the road asset's namespace (EasyRoads3Dv3), which manager imports and uses nothing from. A namespace
// exists only through a type.
namespace EasyRoads3Dv3 {

	static class namespace_placeholder {
	}
}
