/*
 * A routing strategy that builds a fresh inner strategy for each path, sized by the
 * RoutingGridCellSize preference. A changed setting therefore takes effect on the next route.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using GardeNor.Frame.Plugin.Properties;

namespace GardeNor.Frame.Plugin.Domain.Configuration.Routing
{
    internal class PreferenceDependentRoutingStrategy : IRoutingStrategy
    {
        private readonly Func<int, IRoutingStrategy> createStrategy;

        public PreferenceDependentRoutingStrategy(Func<int,IRoutingStrategy> createStrategy)
        {
            this.createStrategy = createStrategy;
        }

        public IList<Point> GetPathPoints(Point startPoint, Point endPoint)
        {
            // Read on every call, not cached.
            var step = Settings.Default.RoutingGridCellSize;
            var strategy = createStrategy(step);
            return strategy.GetPathPoints(startPoint, endPoint);
        }
    }
}
