/*
 * Declares helper types for JSON mapping: context conditions, exporter and importer delegates in
 * untyped and generic forms, property metadata and a wrapper factory.
 */
using System;
using System.Reflection;

namespace LitJson
{
  internal enum Condition
  {
    InArray,
    InObject,
    NotAProperty,
    Property,
    Value
  }

  internal delegate void ExporterFunc(object obj, JsonWriter writer);
  public delegate void ExporterFunc<T>(T obj, JsonWriter writer);

  internal delegate object ImporterFunc(object input);
  /// <summary>
  /// The generic importer turns an input of type TJson into a TValue.
  /// </summary>
  public delegate TValue ImporterFunc<TJson, TValue>(TJson input);

  internal struct PropertyMetadata
  {
    public MemberInfo Info;
    public bool IsField;
    public Type Type;
  }

  public delegate IJsonWrapper WrapperFactory();
}
