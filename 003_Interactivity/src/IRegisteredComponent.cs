using System;

/// <summary>
/// Declares a component that reports the base class type it is registered under.
/// </summary>
public interface IRegisteredComponent
{
  Type GetRegisteredComponentBaseClassType();
}
