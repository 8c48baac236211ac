// Dispatcher.cs derives from Branelor.Dispatcher.DispatcherBase but imports only Branelor.DataStream.
global using Branelor.Dispatcher;
