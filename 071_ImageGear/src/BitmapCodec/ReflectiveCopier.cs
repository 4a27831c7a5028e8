/*
 * Copies a value between two objects through reflection. It finds a getter on the source that
 * takes one enum argument and a setter on the target that takes an IntPtr and an enum. The type
 * names of both objects must start with one of two ResourceStrings prefixes. A method qualifies
 * only when its enum parameter agrees with one of the nested key enums, and the matching binding
 * supplies the enum values passed in. InvokeAndFree uses the same getter to get a global memory
 * handle, passes it to a converter and then frees it with GlobalFree.
 */
using System;
using System.Reflection;
using System.Runtime.InteropServices;
using Resources;

namespace BitmapCodec
{
	internal class ReflectiveCopier
	{
		/// <summary>
		/// The four key enums are templates: EnumsMatch compares a found parameter type against
		/// them, and their members become the arguments passed in.
		/// </summary>
		internal enum PublicOneArgKeys
		{
			FirstValue,
			SecondValue
		}

		internal enum PublicTwoArgKeys
		{
			FirstValue,
			SecondValue
		}

		internal enum PrivateOneArgKeys
		{
			FirstCode = 3929,
			SecondCode = 3931
		}

		internal enum PrivateTwoArgKeys
		{
			FirstCode = 3943,
			SecondCode = 3947
		}

		public delegate TResult HandleConverter<TInput, TResult>(TInput input);

		internal class MethodBinding
		{
			public MethodInfo Method;

			public object PairFirstValue;

			public object FirstValue;

			public object SecondValue;

			private static bool EnumsMatch(Type expected, Type actual, bool compareNames)
			{
				// Names are compared in declaration order only when compareNames is set. The
				// values are then compared as ints, in the order Enum.GetValues returns them.
				if (compareNames)
				{
					string[] expectedNames = Enum.GetNames(expected);
					string[] actualNames = Enum.GetNames(actual);
					if (expectedNames.Length != actualNames.Length)
					{
						return false;
					}
					for (int i = 0; i < expectedNames.Length; i++)
					{
						if (!expectedNames[i].Equals(actualNames[i]))
						{
							return false;
						}
					}
				}
				Array expectedValues = Enum.GetValues(expected);
				Array actualValues = Enum.GetValues(actual);
				if (expectedValues.Length != actualValues.Length)
				{
					return false;
				}
				for (int j = 0; j < expectedValues.Length; j++)
				{
					// Unboxing to int needs an enum whose underlying type is int; any other
					// underlying type throws InvalidCastException.
					if ((int)expectedValues.GetValue(j) != (int)actualValues.GetValue(j))
					{
						return false;
					}
				}
				return true;
			}

			public static MethodBinding FindTwoArgMethod(object target)
			{
				MethodBinding binding = new MethodBinding();
				Type type = target.GetType();
				BindingFlags[] visibilities = new BindingFlags[]
				{
					BindingFlags.Public,
					BindingFlags.NonPublic
				};
				// Public methods are searched first, so a public match returns before any
				// non-public method is examined.
				foreach (BindingFlags visibility in visibilities)
				{
					MethodInfo[] methods = type.GetMethods(BindingFlags.Instance | visibility);
					foreach (MethodInfo method in methods)
					{
						// A public method qualifies only under the name from ResourceStrings.Rg(),
						// while a non-public one qualifies under any name.
						if (!method.IsPublic || method.Name.Equals(ResourceStrings.Rg()))
						{
							ParameterInfo[] parameters = method.GetParameters();
							if (parameters.Length == 2 && parameters[0].ParameterType == typeof(IntPtr) && parameters[1].ParameterType.BaseType == typeof(Enum))
							{
								if (method.IsPublic)
								{
									// Public candidates must match both names and values,
									// non-public ones only values.
									if (!EnumsMatch(typeof(PublicTwoArgKeys), parameters[1].ParameterType, method.IsPublic))
									{
										continue;
									}
								}
								else if (!EnumsMatch(typeof(PrivateTwoArgKeys), parameters[1].ParameterType, method.IsPublic))
								{
									continue;
								}
								if (method.IsPublic)
								{
									binding.Method = method;
									binding.PairFirstValue = PublicTwoArgKeys.FirstValue;
									binding.SecondValue = PublicTwoArgKeys.SecondValue;
									return binding;
								}
								// Exactly one non-public match is kept. A second match clears
								// Method, so an ambiguous type reports no setter.
								if (binding.Method == null)
								{
									binding.Method = method;
									binding.PairFirstValue = PrivateTwoArgKeys.FirstCode;
									binding.SecondValue = PrivateTwoArgKeys.SecondCode;
								}
								else
								{
									binding.Method = null;
									return binding;
								}
							}
						}
					}
				}
				return binding;
			}

			public static MethodBinding FindOneArgMethod(object target)
			{
				MethodBinding binding = new MethodBinding();
				Type type = target.GetType();
				BindingFlags[] visibilities = new BindingFlags[]
				{
					BindingFlags.Public,
					BindingFlags.NonPublic
				};
				foreach (BindingFlags visibility in visibilities)
				{
					MethodInfo[] methods = type.GetMethods(BindingFlags.Instance | visibility);
					foreach (MethodInfo method in methods)
					{
						// Same search as FindTwoArgMethod, for a method with a single enum
						// parameter, named by ResourceStrings.RH() when public.
						if (!method.IsPublic || method.Name.Equals(ResourceStrings.RH()))
						{
							ParameterInfo[] parameters = method.GetParameters();
							if (parameters.Length == 1 && parameters[0].ParameterType.BaseType == typeof(Enum))
							{
								if (method.IsPublic)
								{
									if (!EnumsMatch(typeof(PublicOneArgKeys), parameters[0].ParameterType, method.IsPublic))
									{
										continue;
									}
								}
								else if (!EnumsMatch(typeof(PrivateOneArgKeys), parameters[0].ParameterType, method.IsPublic))
								{
									continue;
								}
								if (method.IsPublic)
								{
									binding.Method = method;
									binding.FirstValue = PublicOneArgKeys.FirstValue;
									binding.SecondValue = PublicOneArgKeys.SecondValue;
									return binding;
								}
								if (binding.Method == null)
								{
									binding.Method = method;
									binding.FirstValue = PrivateOneArgKeys.FirstCode;
									binding.SecondValue = PrivateOneArgKeys.SecondCode;
								}
								else
								{
									binding.Method = null;
									return binding;
								}
							}
						}
					}
				}
				return binding;
			}
		}

		/// <summary>
		/// Windows API that frees a global memory handle; here only InvokeAndFree calls it, on the
		/// getter's result.
		/// </summary>
		[DllImport("kernel32.dll", EntryPoint = "GlobalFree")]
		private static extern IntPtr GlobalFree(IntPtr handle);

		private static void CheckTypes(object source, object target)
		{
			string targetName = target.GetType().ToString();
			string sourceName = source.GetType().ToString();
			// Both names are checked against the same two prefixes. The target is checked first,
			// so its message wins when both fail.
			if (!targetName.StartsWith(ResourceStrings.A()) && !targetName.StartsWith(ResourceStrings.a()))
			{
				throw new ArgumentException(ResourceStrings.B());
			}
			if (!sourceName.StartsWith(ResourceStrings.A()) && !sourceName.StartsWith(ResourceStrings.a()))
			{
				throw new ArgumentException(ResourceStrings.b());
			}
		}

		private static void Copy(object source, object target, bool useFirstValue)
		{
			CheckTypes(source, target);
			MethodBinding setter = MethodBinding.FindTwoArgMethod(target);
			if (setter.Method == null)
			{
				throw new ArgumentException(ResourceStrings.B());
			}
			MethodBinding getter = MethodBinding.FindOneArgMethod(source);
			if (getter.Method == null)
			{
				throw new ArgumentException(ResourceStrings.b());
			}
			// useFirstValue picks which of the getter binding's two keys selects the value read.
			object key = useFirstValue ? getter.FirstValue : getter.SecondValue;
			object value = getter.Method.Invoke(source, new object[]
			{
				key
			});
			// The getter's result becomes the setter's IntPtr argument, and a result of another
			// type makes Invoke throw. The setter binding's second key is passed with it.
			setter.Method.Invoke(target, new object[]
			{
				value,
				setter.SecondValue
			});
		}

		public static void CopyWithArgument(object source, object target)
		{
			Copy(source, target, true);
		}

		public static void CopyWithValue(object source, object target)
		{
			Copy(source, target, false);
		}

		public static T InvokeAndFree<T>(HandleConverter<IntPtr, T> converter, object source)
		{
			string text = source.GetType().ToString();
			if (!text.StartsWith(ResourceStrings.A()) && !text.StartsWith(ResourceStrings.a()))
			{
				throw new ArgumentException(ResourceStrings.C());
			}
			MethodBinding getter = MethodBinding.FindOneArgMethod(source);
			if (getter.Method == null)
			{
				throw new ArgumentException(ResourceStrings.C());
			}
			// The getter is called with its binding's first key, and its result must unbox to
			// IntPtr for the casts below.
			object handle = getter.Method.Invoke(source, new object[]
			{
				getter.FirstValue
			});
			object result = null;
			try
			{
				// The converter must copy out anything it needs, because the handle is freed as
				// soon as it returns or throws.
				result = converter((IntPtr)handle);
			}
			finally
			{
				// A zero handle is skipped rather than freed.
				if ((IntPtr)handle != IntPtr.Zero)
				{
					GlobalFree((IntPtr)handle);
				}
			}
			return (T)result;
		}
	}
}
