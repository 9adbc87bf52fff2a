// Stand-in for Altium Designer's DXP API: a plain in-memory model of the members the plug-in
// and the stand-in host call. It is not Altium Designer and does not rebuild it.
using System.Collections.Generic;

namespace DXP
{
    /// <summary>A point in internal units.</summary>
    public struct SPoint
    {
        public int X;
        public int Y;
    }

    /// <summary>A point as the API hands it over.</summary>
    public class Point
    {
        private readonly SPoint point;

        public Point()
        {
        }

        public Point(SPoint point)
        {
            this.point = point;
        }

        public int GetX()
        {
            return point.X;
        }

        public int GetY()
        {
            return point.Y;
        }
    }

    /// <summary>A rectangle as the API hands it over.</summary>
    public class Rect
    {
        private readonly int x2;

        public Rect(int x2)
        {
            this.x2 = x2;
        }

        public int GetX2()
        {
            return x2;
        }
    }

    public enum TUnitSystem
    {
        eImperial,
        eMetric
    }

    public interface IServerDocument
    {
        string GetKind();
    }

    public interface IServerDocumentView
    {
        IServerDocument GetOwnerDocument();
    }

    public interface IClient
    {
        IServerDocumentView GetCurrentView();
    }

    public interface IAnalyticsMonitor
    {
        bool GetEnabled();

        void TrackFeature(string feature, string value);

        void TrackFeatureBoolean(string feature, string name, bool value);

        void TrackFeatureValue(string feature, string name, int value);
    }

    /// <summary>The client: hands over the view the user works in.</summary>
    public class Client : IClient
    {
        public IServerDocumentView CurrentView { get; set; }

        public IServerDocumentView GetCurrentView()
        {
            return CurrentView;
        }
    }

    /// <summary>Records what it is told while it is enabled.</summary>
    public class AnalyticsMonitor : IAnalyticsMonitor
    {
        public readonly List<string> Tracked = new List<string>();

        public bool Enabled { get; set; }

        public bool GetEnabled()
        {
            return Enabled;
        }

        public void TrackFeature(string feature, string value)
        {
            Tracked.Add(feature + "=" + value);
        }

        public void TrackFeatureBoolean(string feature, string name, bool value)
        {
            Tracked.Add(feature + name + "=" + value);
        }

        public void TrackFeatureValue(string feature, string name, int value)
        {
            Tracked.Add(feature + name + "=" + value);
        }
    }

    public static class GlobalVars
    {
        public static IClient Client { get; set; }

        public static IAnalyticsMonitor AnalyticsMonitor { get; set; }
    }

    public static class Utils
    {
        /// <summary>The commands run, as "command parameters".</summary>
        public static readonly List<string> CommandsRun = new List<string>();

        public static void SetParamterValue(ref string parameters, string name, string value)
        {
            var pair = name + "=" + value;
            parameters = string.IsNullOrEmpty(parameters) ? pair : parameters + "|" + pair;
        }

        public static void RunCommand(string command, string parameters, IServerDocumentView view)
        {
            CommandsRun.Add(command + " " + parameters);
        }
    }
}
