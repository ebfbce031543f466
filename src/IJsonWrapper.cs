/*
 * Declares a parameterless delegate type for factories that produce IJsonWrapper instances.
 */
using LitJson;

public delegate IJsonWrapper WrapperFactory ();
