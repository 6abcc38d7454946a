// Stand-in for Mono.Android and the Android support library: namespaces that the app's files
// import without using any of their types.
namespace Android.Runtime { internal static class Namespace { } }
namespace Android.Views { internal static class Namespace { } }
namespace Android.Views.InputMethods { internal static class Namespace { } }
namespace Android.Provider { internal static class Namespace { } }
namespace Android.Database { internal static class Namespace { } }
namespace Android.Media { internal static class Namespace { } }
namespace Android.Speech { internal static class Namespace { } }
namespace Android.Preferences { internal static class Namespace { } }
namespace Android.Graphics { internal static class Namespace { } }
namespace Android.Support.V4.Content { internal static class Namespace { } }
namespace Android.Support.V4.Graphics { internal static class Namespace { } }
