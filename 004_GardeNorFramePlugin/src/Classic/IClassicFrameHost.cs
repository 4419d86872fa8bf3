/*
 * Contract for a host that shows, hides and closes a classic frame, switches between workflows and
 * hands shutdown notice to a registered callback.
 */
using System;
using GardeNor.Frame.Plugin.Workflow;

namespace GardeNor.Frame.Plugin.Classic
{
	public interface IClassicFrameHost
	{
		void SetCallbackOnShutDown(Action callback);

		void Start();

		void InitialShow();

		void Show();

		void Hide(AllWorkflows switchToThisWorkflowItem);

		bool TryToCloseClassicFrame();

		bool IsWorkflowNavigationViewVisible { get; set; }

		void SwitchTo(AllWorkflows nextWorkflow);

		void BringPopupsToForeground();
	}
}
