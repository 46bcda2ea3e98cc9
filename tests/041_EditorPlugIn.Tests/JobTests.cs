// No test runs here: 041's page, MsDevicePage, holds an ElementHost field (WPF) that Mono cannot load, and
// PlugIn.Initialize creates it; of its own code only the DriverID, the resource texts and an empty
// InitializePlugInInfo would load. Its jobs are followed through the code (README, 041).
