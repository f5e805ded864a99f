/*
 * Enumerations for the material color properties that can be targeted by name, with a Custom
 * option, and for four outline rendering modes.
 */
namespace Cromos
{
	public enum NamedMaterialPropertyNames
	{
        // Standard properties
		_Color,
		_SpecColor,
		_EmissionColor,
		_ReflectColor,
		_TintColor,

		// Custom properties
		Custom
	}

	public enum OutlineModes
	{
		FastSolid,

		FastGlow,
		
		AccurateSolid,
		
		AccurateGlow,
	}
}
