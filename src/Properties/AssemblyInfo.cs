// log4net reads its settings from log4net.config beside the exe the first time App.log is used.
[assembly: log4net.Config.XmlConfigurator(ConfigFile = "log4net.config", Watch = true)]
