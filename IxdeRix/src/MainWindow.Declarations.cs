// Description : FBX Recorder main window

using System.Runtime.CompilerServices;
using System.IO;
using System.Management;
using System.Windows;
using System.Windows.Controls;
using System.Web;
using System.Windows.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using PrideVex;
using PrideVex.Social;
using BBCustomControls;
using BBGamesRecorderCore;
using BBLogLibraryCore;
using FBXPlayerCore;

namespace IxdeRix
{
    /// <summary>
    /// Main FBX core entry.
    /// </summary>
    public partial class MainWindow : Syncfusion.Windows.Shared.ChromelessWindow, BBGamesRecorderCore.IGUIInteraction, IFBXWebComm
    {
        /// <summary>
        /// Defaults to false; DevModeChanged runs whenever the value changes.
        /// </summary>
        public static readonly DependencyProperty DevModeProperty = DependencyProperty.Register(nameof(DevMode), typeof(bool), typeof(MainWindow), new PropertyMetadata(false, DevModeChanged));
        /// <summary>
        /// Defaults to the Free account state.
        /// </summary>
        public static readonly DependencyProperty AccountStateProperty = DependencyProperty.Register(nameof(AccountState), typeof(FBXAccountState), typeof(MainWindow), new PropertyMetadata(FBXAccountState.Free));
        /// <summary>
        /// Registered without metadata, so this and the next three properties default to null or
        /// false.
        /// </summary>
        public static readonly DependencyProperty AccountLicencePastdueLabelProperty = DependencyProperty.Register(nameof(AccountLicencePastdueLabel), typeof(string), typeof(MainWindow));
        public static readonly DependencyProperty AccountLicenceRecurringEnabledProperty = DependencyProperty.Register(nameof(AccountLicenceRecurringEnabled), typeof(bool), typeof(MainWindow));
        public static readonly DependencyProperty AccountSubscriptionNoticeNeededProperty = DependencyProperty.Register(nameof(AccountSubscriptionNoticeNeeded), typeof(bool), typeof(MainWindow));
        public static readonly DependencyProperty HasRenewSubscriptionLinkProperty = DependencyProperty.Register(nameof(HasRenewSubscriptionLink), typeof(bool), typeof(MainWindow));
        /// <summary>
        /// A bubbling routed event, so elements higher in the tree can handle it as well.
        /// </summary>
        public static readonly RoutedEvent HomeLoadedEvent = EventManager.RegisterRoutedEvent(nameof(HomeLoaded), RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(MainWindow));
        /// <summary>
        /// No metadata is given, so its default is 0.0.
        /// </summary>
        public static readonly DependencyProperty PanelOpacityProperty = DependencyProperty.Register(nameof(PanelOpacity), typeof(double), typeof(MainWindow));
        /// <summary>
        /// The default label is a localized resource string, read once when the property is
        /// registered.
        /// </summary>
        public static readonly DependencyProperty StreamEnableLabelProperty = DependencyProperty.Register(nameof(StreamEnableLabel), typeof(string), typeof(MainWindow), new PropertyMetadata(IxdeRix.Properties.Resources.Activate_streaming));

        /// <summary>
        /// Holds a name and URL pair, with property names kept in lowercase.
        /// </summary>
        private class FBXWeb_LinkClick
        {
            public string name { get; set; }
            public string url { get; set; }
        }

        // specialized Video Stream params
        internal class StreamParams
        {
            /// <summary>
            /// Each field's trailing comment lists the streaming services that use it.
            /// </summary>
            public string VideoId;          // YouTube
            public string RTMPUrl;          // YouTube, Twitch
            public string StreamKey;        // YouTube, Twitch
            public FBX_AuthTokenResult AuthToken;       // YouTube, Twitch
        }

        /// <summary>
        /// Carries per-call options for a stream provider call.
        /// </summary>
        private class StreamProviderCallParams
        {
            /// <summary>
            /// Flag that selects an update before recording starts.
            /// </summary>
            public bool UpdateBeforeRecord;
        };

        /// <summary>
        /// Lists the two stream provider operations: fetching streaming parameters and stopping the
        /// stream.
        /// </summary>
        private enum StreamProviderMethod
        {
            GetStreamingParams,
            StopStream
        }

    }
}
