/*
 * Reads a configuration section into a named collection of providers with one default, and defines
 * the base class for per-document connections that register with an image data connection. The
 * static constructor sets a starting parse token and runs Initialize once. Initialize turns each
 * configured entry into a provider through InstantiateProvider, and fails when no default
 * resolves. InstantiateProvider and CreateInstanceFromType both retry a type name that fails to
 * load, adding a namespace prefix and an assembly name. Each ImageDocumentDataConnection adds
 * itself to its ImageDataConnection when built; Close or Dispose removes it and then calls Closed.
 */
using global::A;
using static global::A.KFE;
using System;
using System.Configuration;
using System.Configuration.Provider;
using System.ComponentModel;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Web.Configuration;
using System.Reflection;


namespace ImageGear.Web.DataProviders
{
  #region ImageDataProviderManager

  /// <summary>
  /// Managers for data providers registered with web.config file.
  /// </summary>
  [EditorBrowsable(EditorBrowsableState.Never)]
  public sealed class ImageDataProviderManager
  {
    static ProviderBase _default_provider;
    static ImageDataProviderCollection _providers;

    /// <summary>
    /// Holds the value set in the static constructor until Initialize replaces it with the
    /// section's ParseToken.
    /// </summary>
    static string _parse_token;

    #region Constructors

	  /// <summary>
	  /// Runs once, before the type is first used. If Initialize throws, the type stays unusable
	  /// and every later access throws TypeInitializationException.
	  /// </summary>
	  static ImageDataProviderManager()
    {
      _parse_token = "uriRef://ImageGear/";

      Initialize();
    }

    #endregion

    #region Properties

    /// <summary>
    /// Providers registered in the web.config file.
    /// </summary>
    public static ImageDataProviderCollection Providers
    {
      get { return _providers; }
    }

    /// <summary>
    /// ProviderBase identified as "default" in the web.config file.
    /// </summary>
    public static ProviderBase DefaultProvider
    {
      get
      {
        lock (_default_provider)
        {
          return _default_provider;
        }
      }
    }

    public static string ParseToken
    {
      get { return _parse_token; }
    }

    #endregion

    #region Internal methods

    /// <summary>
    /// Returns null when provider_type is null, the type can't be resolved, it doesn't derive from
    /// T, or its parameterless constructor fails. A name that fails to load as written is rebuilt
    /// from its class part and an assembly part.
    /// </summary>
    internal static T CreateInstanceFromType<T>(string provider_type, string default_assembly, string default_namespace = null) where T : class
    {
      T provider_instance = default(T);

      if(provider_type != null)
      {
        Type type = Type.GetType(provider_type, false);
        if(type == null)
        {
          string[] provider_type_parts = provider_type.Split(',');
          string type_assembly;
          // Without a comma the assembly comes from default_namespace, or else from the executing
          // assembly's file name. Example: "Foo" with default_assembly "Ns" is retried as "Ns.Foo,
          // " plus that assembly name. Parts after the second one, such as version or culture, are
          // dropped.
          if(provider_type_parts.Length < 2) type_assembly = default_namespace ?? Path.GetFileNameWithoutExtension(Assembly.GetExecutingAssembly().CodeBase);
          else type_assembly = provider_type_parts[1];
          string type_class_name = provider_type_parts[0];
          if(default_assembly != null)
          {
            if(type_class_name.IndexOf('.') == (-1))
              type_class_name = (default_assembly + ".") + type_class_name;
          }
          type = Type.GetType(type_class_name + ", " + type_assembly, false);
        }
        if(type != null)
        {
          // IsSubclassOf is false when type equals T, so T itself is never created.
          if(type.IsSubclassOf(typeof(T)))
          {
            // A constructor that throws leaves the result null instead of passing the exception
            // on.
            try
            {
              provider_instance = Activator.CreateInstance(type) as T;
            }
            catch 
            { }
          }
        }
      }

      return provider_instance;
    }

    /// <summary>
    /// Tries each pair of required base type and namespace prefix in order, and returns the first
    /// provider that is created and initialized without error. Returns null when no pair succeeds
    /// or the configured type is null.
    /// </summary>
    internal static ProviderBase InstantiateProvider(ProviderSettings provider_settings, KeyValuePair<Type, string>[] default_namespaces, string default_namespace = null)
    {
      ProviderBase provider_base = null;

      ProviderSettings provider_settings_ = provider_settings;
      string provider_type_full = provider_settings.Type;

      if (provider_settings.Type != null)
      {
        if (default_namespaces != null)
        {
          foreach (KeyValuePair<Type, string> default_type in default_namespaces)
          {
            Type provider_type;
            // Each pass first tries the configured name as written; a rewrite is made only if that
            // load fails.
            if ((provider_type = Type.GetType(provider_type_full, false)) == null)
            {
              string[] provider_settings_type_parts = provider_settings.Type.Split(',');
              if (default_type.Value != null)
              {
                if (provider_settings_type_parts[0].IndexOf('.') == (-1))
                  provider_settings_type_parts[0] = (default_type.Value + ".") + provider_settings_type_parts[0];
              }
              if (provider_settings_type_parts.Length < 2)
                provider_settings_type_parts[0] += ", " + (default_namespace ?? Path.GetFileNameWithoutExtension(Assembly.GetExecutingAssembly().CodeBase));
              else
                provider_settings_type_parts[0] += "," + string.Join(",", provider_settings_type_parts, 1, provider_settings_type_parts.Length - 1);
              if((provider_type = Type.GetType(provider_settings_type_parts[0], false)) != null)
              {
                // The resolved name goes into a new ProviderSettings with every parameter copied,
                // so the configured settings object is left unchanged.
                provider_settings_ = new ProviderSettings(provider_settings.Name, provider_settings_type_parts[0]);

                foreach (string key in provider_settings.Parameters.AllKeys)
                {
                  provider_settings_.Parameters[key] = provider_settings.Parameters[key];
                }
              }
            }

            if (provider_type != null)
            {
              // The pair's Key is the base type the provider must derive from. A resolved type
              // that fails this check moves on to the next pair.
              if (provider_type.IsSubclassOf(default_type.Key))
              {
                try
                {
                  provider_base = ProvidersHelper.InstantiateProvider(provider_settings_, default_type.Key);
                }
                catch
                { 
                  // If creation or initialization throws, the next pair is tried; the first
                  // success ends the loop.
                  continue; 
                }
                break;
              }
            }
          }
        }
      }

      return provider_base;
    }

    #endregion

    #region Private methods

    private static void Initialize()
    {
      try
      {
        ImageDataProviderConfiguration section = (ImageDataProviderConfiguration)ConfigurationManager.GetSection(GHE.B(26080));
        if (section == null)
        {
          throw new ConfigurationErrorsException(GHE.B(26163));
        }
          
        // Both pairs use the same prefix, and ImageDataProvider is checked before
        // MarkupImageDataProvider.
        KeyValuePair<Type, string>[] default_namespaces = new KeyValuePair<Type, string>[] { new KeyValuePair<Type, string>(typeof(ImageDataProvider), GHE.B(26278)), new KeyValuePair<Type, string>(typeof(MarkupImageDataProvider), GHE.B(26278)) };
        _providers = new ImageDataProviderCollection();
        for (int i = 0; i < section.Providers.Count; i++)
        {
          ProviderSettings provider = section.Providers[i];
          // Entries with no name or no type are skipped, and the loop continues with the next
          // index.
          if (provider.Name == null)
          {
            KFE.D.F(-1, "Warning: Provider at {0} doesn't have a name - skipping it", new object[] { i });
          }
          else if (provider.Type == null)
          {
            KFE.D.F(-1, "Warning: Provider at {0} doesn't have a type - skipping it", new object[] { i });
          }
          else
          {
            ProviderBase provider_instance;
            if ((provider_instance = InstantiateProvider(provider, default_namespaces)) != null)
            {
              // When two entries share a name, the earlier one is kept and the later one is
              // skipped.
              if (!_providers.TryAdd(provider.Name, provider_instance))
              {
                KFE.D.F(-1, "Warning: Provider at {0} has duplicate name \"{1}\" ({2}) - skipping it", new object[] { i, provider.Name, provider.Type });
              }
            }
            else
            {
              KFE.D.F(-1, "Warning: Provider at {0} cannot be found \"{1}\" ({2}) - skipping it", new object[] { i, provider.Name, provider.Type });
            }
          }
        }

        // The default is looked up by the section's Default name. If that yields null, an
        // ArgumentException follows, even though the parse token has already been replaced on the
        // line below.
        _default_provider = _providers[section.Default];
        _parse_token = section.ParseToken;
        if (_default_provider == null)
        {
          KFE.D.F(-1, "Warning: There isn't any defined provider", new object[0]);
          throw new ArgumentException(GHE.B(27169));
        }

      }
      catch (Exception exception)
      {
        KFE.D.F(-1, "Exception: {0}", new object[] { exception.Message });
        // Every failure, including the two thrown above, goes to KFE.D.F with its message and is
        // then thrown again.
        throw exception;
      }
    }

    #endregion
  }

  #endregion

  #region ImageDocumentDataConnection

  /// <summary>
  /// When implemented by a data provider, provides specific device functionalities.
  /// </summary>
  public abstract class  ImageDocumentDataConnection: IDisposable
  {
    private string _document_identifier;
    private ImageDataConnection _image_data_connection;
    private string _context_data;

    #region Constructors

    /// <summary>
    /// Called by inheritors to initialize their internal state.
    /// </summary>
    /// <param name="imageDataConnection">
    /// Image data connection.
    /// </param>
    /// <param name="documentIdentifier">
    /// Document identifier.
    /// </param>
    /// <param name="contextData">
    /// Relative identifier/address of context storage placeholder.
    /// </param>
    protected ImageDocumentDataConnection(ImageDataConnection imageDataConnection, string documentIdentifier, string contextData)
    {
      // No null check is made; the fields are set first, so a null imageDataConnection fails only
      // at the AddDataConnection call.
      _image_data_connection = imageDataConnection;
      _document_identifier = documentIdentifier;
      _context_data = contextData;

      // Registration here is matched by RemoveDataConnection in Dispose(bool), so each instance
      // stays registered until it is closed or disposed.
      _image_data_connection.AddDataConnection(this);
    }

    #endregion

    #region Properties

    /// <summary>
    /// Reports document identifier used to access image data.
    /// </summary>
    public string DocumentIdentifier
    {
      get { return _document_identifier; }
    }

    public ImageDataConnection ImageDataConnection
    {
      get { return _image_data_connection; }
    }

    /// <summary>
    /// Reports relative identifier of context storage placeholder.
    /// </summary>
    public string ContextData
    {
      get { return _context_data; }
    }

    #endregion

    #region Methods

    /// <summary>
    /// Stream side entry point to read image content as Stream.
    /// </summary>
    /// <returns>
    /// Stream that represent image content on client side.
    /// </returns>
    public abstract Stream Read();

    /// <summary>
    /// Stream side entry point to write image content represented with input Stream.
    /// </summary>
    /// <param name="imageDStream">
    /// Stream that represent an image content on client side.
    /// </param>
    public abstract void Write(Stream imageDStream);

    /// <summary>
    /// Stream side entry point to create a image content on client side.
    /// </summary>
    /// <param name="imageCStream">
    /// Stream that represent an empty image content on client side.
    /// </param>
    public abstract void Create(Stream imageCStream);

    /// <summary>
    /// Closes ImageDocumentDataConnection object.
    /// </summary>
    public void Close()
    {
      // Close and Dispose follow the same path.
      Dispose();
    }

    /// <summary>
    /// Releases all resources used by the ImageDocumentDataConnection.
    /// </summary>
    public void Dispose()
    {
      Dispose(true);
      // SuppressFinalize follows Dispose(true); this class declares no finalizer of its own.
      System.GC.SuppressFinalize(this);
    }

    /// <summary>
    /// The disposing flag is not read. Removal from the image data connection always happens before
    /// Closed runs, so inheritors see the connection already unregistered. Being internal, this
    /// override point is open only within its own assembly.
    /// </summary>
    internal virtual void Dispose(bool disposing)
    {
      _image_data_connection.RemoveDataConnection(this);
      Closed();
    }

    /// <summary>
    /// Invoked when image document data connection already closed.
    /// </summary>
    protected abstract void Closed();

    #endregion
  }

  #endregion
}
