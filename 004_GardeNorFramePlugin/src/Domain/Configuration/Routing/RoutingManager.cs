/*
 * Keeps a list of registered connection models and reroutes a model whenever it raises
 * RoutingInvalidated, unless the suppression callback says otherwise. Each routing call builds a
 * fresh grid from the canvas callback. While dragging it uses a simple line path finder, otherwise
 * a preference-dependent A* path finder. It falls back to simple lines once the time budget from
 * the timeout function is spent. The four callbacks are supplied through write-only properties and
 * must be set before any routing or invalidation, because they are invoked without a null check.
 */
namespace GardeNor.Frame.Plugin.Domain.Configuration.Routing
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Linq;

    using GardeNor.Frame.Plugin.Controls.Common;
    using GardeNor.Frame.Plugin.Controls.Configuration;

    public class RoutingManager : IRoutingManager
    {
        /// <summary>
        /// The timeout is read again for each model, so a changed value takes effect within a
        /// running pass.
        /// </summary>
        private readonly Func<TimeSpan> timeout;

        private Func<CustomCanvas> getCanvasCallback;
        private Func<bool> isDraggingCallback;
        private Func<bool> suppressRoutingInvalidateCallback;
        private Func<bool> allowOverlappingLinesCallback;

        private readonly List<IConnectionModel> models = new List<IConnectionModel>();
        private readonly PathFinder simplePathFinder = new PathFinder(new SimpleLineStrategy());

        public RoutingManager(Func<TimeSpan> timeout)
        {
            this.timeout = timeout;
        }

        public Func<CustomCanvas> GetCanvasCallback
        {
            set
            {
                getCanvasCallback = value;
            }
        }

        public Func<bool> IsDraggingCallback
        {
            set
            {
                isDraggingCallback = value;
            }
        }

        public Func<bool> SuppressRoutingInvalidateCallback
        {
            set
            {
                suppressRoutingInvalidateCallback = value;
            }
        }

        public Func<bool> AllowOverlappingLinesCallback
        {
            set
            {
                allowOverlappingLinesCallback = value;
            }
        }

        /// <summary>
        /// Registering the same model twice stores and subscribes it twice, so it is routed twice
        /// per invalidation.
        /// </summary>
        public void Register(IConnectionModel connectionModel)
        {
            models.Add(connectionModel);
            connectionModel.RoutingInvalidated += connectionModel_RoutingInvalidated;
        }

        private void connectionModel_RoutingInvalidated(IConnectionModel connectionModel)
        {
            // A suppressed invalidation is dropped, not queued for later.
            if (!suppressRoutingInvalidateCallback())
            {
                Route(new[] { connectionModel });
            }
        }

        private void Route(IEnumerable<IConnectionModel> connectionModels, IPathFinder pathFinder, Grid grid)
        {
            var modelsList = connectionModels.ToList();
            grid.AllowOverlappingLines = allowOverlappingLinesCallback();

            var stopwatch = new Stopwatch();
            stopwatch.Start();
            modelsList.ForEach(
                model =>
                {
                    // The budget covers the whole pass. With a 500 ms timeout, if the first three
                    // models take 600 ms together, the fourth and later ones get simple lines and
                    // are not added to the grid.
                    if (stopwatch.Elapsed > timeout())
                    {
                        model.SetPathGeometry(simplePathFinder);
                    }
                    else
                    {
                        model.SetPathGeometry(pathFinder);
                        // Routed lines go into the grid so later models in the same pass can take
                        // them into account, which makes the result depend on list order.
                        if (!allowOverlappingLinesCallback())
                        {
                            grid.AddConnectionLine(model);
                        }
                    }
                });
        }

        public void Route(IEnumerable<IConnectionModel> connectionModels)
        {
            // A new grid is built per call, so nothing from earlier passes is kept.
            var grid = new Grid(getCanvasCallback());
            if (isDraggingCallback())
            {
                Route(connectionModels.ToList(), simplePathFinder, grid);
            }
            else
            {
                var routingHitTestsPerCellStep = Plugin.Properties.Settings.Default.RoutingHitTestsPerCellStep;
                // The preference-dependent strategy gets a factory rather than a ready strategy,
                // so the step size is chosen where the factory is called. Each A* instance gets
                // the configured hit tests per cell step and a fixed 2000 ms limit.
                Func<int, IRoutingStrategy> strategyConstructor =
                    (stepSize) => new AStarStrategy(grid, stepSize, routingHitTestsPerCellStep, TimeSpan.FromMilliseconds(2000));

                var preferenceDependentRoutingStrategy = new PreferenceDependentRoutingStrategy(strategyConstructor);
                var pathFinder = new PathFinder(preferenceDependentRoutingStrategy);
                Route(connectionModels.ToList(), pathFinder, grid);
            }
        }

        public void DeRegister(IConnectionModel connectionModel)
        {
            models.Remove(connectionModel);
            connectionModel.RoutingInvalidated -= connectionModel_RoutingInvalidated;
        }

        public void DeRegisterAll()
        {
            // Every model is unsubscribed before the list is cleared, so no handler stays
            // attached.
            models.ForEach(
                (model) =>
                {
                    model.RoutingInvalidated -= connectionModel_RoutingInvalidated;
                });
            models.Clear();
        }
    }
}
