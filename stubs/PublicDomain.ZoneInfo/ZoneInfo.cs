// Stand-in for the PublicDomain.ZoneInfo tz library, which no package registry serves. It holds only
// the members BrasaVel calls and hands the time-zone work on to NodaTime's built-in tz database.
using System;
using System.Collections.Generic;

using NodaTime;
using NodaTime.TimeZones;

namespace PublicDomain.ZoneInfo
{
 public static class Database
 {
  static IDateTimeZoneProvider _provider;

  public static void Load()
  {
   _provider = DateTimeZoneProviders.Tzdb;
  }

  public static IEnumerable<string> GetZoneNames()
  {
   return _provider.Ids;
  }

  public static Zone GetZone(string name)
  {
   return new Zone(_provider[name]);
  }
 }

 public class Zone
 {
  DateTimeZone _zone;

  public Zone(DateTimeZone zone)
  {
   _zone = zone;
  }

  /// <summary>
  /// The offset from UTC at the given UTC time.
  /// </summary>
  public TimeSpan GetUtcOffset(DateTime utc)
  {
   return _zone.GetUtcOffset(ToInstant(utc)).ToTimeSpan();
  }

  /// <summary>
  /// The UTC times after from and before to at which the zone's offset from UTC changes.
  /// </summary>
  public List<DateTime> GetCutoverWindows(DateTime from, DateTime to)
  {
   List<DateTime> cutovers = new List<DateTime>();
   Instant start = ToInstant(from);
   Offset previous = _zone.GetUtcOffset(start);
   foreach (ZoneInterval interval in _zone.GetZoneIntervals(start, ToInstant(to)))
   {
    if (interval.HasStart && interval.Start > start && interval.WallOffset != previous)
    {
     cutovers.Add(interval.Start.ToDateTimeUtc());
    }
    previous = interval.WallOffset;
   }
   return cutovers;
  }

  static Instant ToInstant(DateTime utc)
  {
   return Instant.FromDateTimeUtc(DateTime.SpecifyKind(utc, DateTimeKind.Utc));
  }
 }
}
