using System.ServiceModel;

namespace Evvovik.Tray.WinForms.CerecConnectCenter
{
	/// <summary>
	///   The local connect center's notification service.
	/// </summary>
	[ServiceContract]
	public interface IConnectCenterNotificationController
	{
		[OperationContract(IsOneWay = true)]
		void NovaApplicationStarted(string applicationName, string version, string installationPath, string culture, string parameters);
	}
}
