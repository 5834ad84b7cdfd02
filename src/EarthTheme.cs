/*
 * Names the map themes that each layer configures itself for.
 */
namespace BrasaVel
{
 public enum EarthTheme
 {
  Natural,
  TimeZones
 }
}
