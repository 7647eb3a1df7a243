/*
 * Builds LINQ expression trees and compiles them into delegates that create objects, read and
 * write fields and properties, invoke methods, and forward calls to a target held through a
 * WeakReference, so callers avoid reflection on each call. Each internal entry point locks one
 * static cache and, when useCache is set, looks up the member there. On a miss, or when the cached
 * delegate has another generic shape, it calls a private Create* builder and stores the result.
 * The builders share one pattern: the target parameter is cast to the declaring type when the
 * delegate's target type differs. A struct reached through an object-typed by-ref target is
 * unboxed into a local, changed, then boxed back so the change reaches the caller.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Text;
using ValleFen.Delegates;
using ValleFen.Infrastructure;

namespace ValleFen
{
    /// <summary>
    /// All caches are static and shared by every caller in the process, and each cache object is
    /// also its own lock, so lookups and compiles against the same cache run one at a time.
    /// </summary>
    internal static class ExpressionReflectionExtension
    {
        /// <summary>
        /// Keyed by constructor; each delegate takes the argument array and returns the new
        /// instance typed as object.
        /// </summary>
        private static readonly CacheCollection<ConstructorInfo, Func<object[], object>> ConstructorActivators =
            new CacheCollection<ConstructorInfo, Func<object[], object>>(5);

        /// <summary>
        /// Returns a delegate that calls the given constructor with its arguments converted out of
        /// an object array. With useCache false the lookup is skipped and a new delegate is
        /// compiled.
        /// </summary>
        internal static Func<object[], object> GetConstructorActivator(
            ConstructorInfo constructorInfo,
            bool useCache)
        {
            Func<object[], object> activator;

            // Lookup, compile and store all happen under the lock, so with useCache set, two
            // threads asking for the same constructor do not both compile it.
            lock (ConstructorActivators)
            {
                activator = null;

                if (useCache)
                {
                    // A null from the cache is treated as a miss and leads to the compile below.
                    activator = ConstructorActivators[constructorInfo];
                }

                if (activator == null)
                {
                    ParameterExpression paramExp;

                    // Example: for a constructor (string name, int count) the body becomes new
                    // T((string)args[0], (int)args[1]), and paramExp is the args parameter the
                    // lambda is built over.
                    Expression[] expressions = GetParametersExpression(constructorInfo, out paramExp);
                    Expression createExp = Expression.New(constructorInfo, expressions);

                    // Return type object :(
                    if (constructorInfo.DeclaringType.IsValueType)
                    {
                        // Expression.Lambda needs the body to be assignable to the object return
                        // type. A struct result is not, so it is boxed here; reference types
                        // already qualify.
                        createExp = Expression.Convert(createExp, typeof (object));
                    }

                    activator = Expression.Lambda<Func<object[], object>>(createExp, paramExp).Compile();
                    ConstructorActivators[constructorInfo] = activator;
                }
            }

            return activator;
        }

        /// <summary>
        /// Setters whose target is passed by value, shared by property and field setters because
        /// both are keyed by MemberInfo.
        /// </summary>
        private static readonly CacheCollection<MemberInfo, Delegate> FieldPropertyActivators =
            new CacheCollection<MemberInfo, Delegate>(5);

        /// <summary>
        /// Setters whose target is passed as ref, used so writes to a struct reach the caller's
        /// variable; also shared by properties and fields.
        /// </summary>
        private static readonly CacheCollection<MemberInfo, Delegate> FieldPropertyActivatorsRef =
            new CacheCollection<MemberInfo, Delegate>(5);

        /// <summary>
        /// Returns a setter whose target parameter is ref T, so setting a property of a struct
        /// changes the caller's variable rather than a copy. When T is object and the property
        /// belongs to a struct, the builder unboxes, sets and reboxes into the ref argument.
        /// </summary>
        internal static SetterValueTypeDelegate<T> GetPropertySetterValueType<T>(
            PropertyInfo propertyInfo,
            bool useCache)
        {
            lock (FieldPropertyActivatorsRef)
            {
                SetterValueTypeDelegate<T> action = null;

                if (useCache)
                {
                    // The as cast yields null when the cached delegate for this member has another
                    // generic shape, so a mismatched entry is rebuilt and replaced.
                    action = FieldPropertyActivatorsRef[propertyInfo] as SetterValueTypeDelegate<T>;
                }

                if (action == null)
                {
                    // MakeByRefType makes the lambda's target parameter ref T, which is what lets
                    // the builder write back into it.
                    action = CreatePropertySetter<T, SetterValueTypeDelegate<T>>(propertyInfo, typeof (T).MakeByRefType());

                    if (useCache)
                    {
                        FieldPropertyActivatorsRef[propertyInfo] = action;
                    }
                }

                return action;
            }
        }

        /// <summary>
        /// Returns a setter taking the target by value, with T a reference type. If the property is
        /// declared on a struct, the builder throws InvalidOperationException, since a by-value
        /// target cannot carry the change back.
        /// </summary>
        internal static SetterDelegate<T> GetPropertySetter<T>(
            PropertyInfo propertyInfo,
            bool useCache)
            where T : class
        {
            lock (FieldPropertyActivators)
            {
                SetterDelegate<T> action = null;

                if (useCache)
                {
                    action = FieldPropertyActivators[propertyInfo] as SetterDelegate<T>;
                }

                if (action == null)
                {
                    action = CreatePropertySetter<T, SetterDelegate<T>>(propertyInfo, typeof (T));

                    if (useCache)
                    {
                        FieldPropertyActivators[propertyInfo] = action;
                    }
                }

                return action;
            }
        }

        /// <summary>
        /// Getters for both properties and fields, keyed by MemberInfo; locking this object also
        /// serializes their compiles.
        /// </summary>
        private static readonly CacheCollection<MemberInfo, Delegate> FieldPropertyGetters =
            new CacheCollection<MemberInfo, Delegate>(5);

        private static readonly CacheCollection<MemberInfo, Delegate> FieldPropertyGettersRef =
            new CacheCollection<MemberInfo, Delegate>(5);

        /// <summary>
        /// Returns a delegate that reads the property from a TTarget-typed target and returns T.
        /// TTarget may be a base type or object, in which case the builder casts the target to the
        /// declaring type before the read. Throws ArgumentException when the property has no
        /// getter.
        /// </summary>
        internal static GetterDelegate<TTarget, T> GetPropertyGetter<TTarget, T>(
            PropertyInfo propertyInfo,
            bool useCache)
        {
            lock (FieldPropertyGetters)
            {
                GetterDelegate<TTarget, T> func = null;

                if (useCache)
                {
                    func = FieldPropertyGetters[propertyInfo] as GetterDelegate<TTarget, T>;
                }

                if (func == null)
                {
                    // A getter's target parameter is TTarget by value, because reading never needs
                    // to write back.
                    func = CreatePropertyGetter<TTarget, GetterDelegate<TTarget, T>>(propertyInfo, typeof (TTarget));

                    if (useCache)
                    {
                        FieldPropertyGetters[propertyInfo] = func;
                    }
                }

                return func;
            }
        }

        /// <summary>
        /// Field counterpart of GetPropertySetterValueType, sharing its cache and lock. A readonly
        /// field makes the builder throw NotSupportedException.
        /// </summary>
        internal static SetterValueTypeDelegate<T> GetFieldSetterValueType<T>(
            FieldInfo fieldInfo,
            bool useCache)
        {
            lock (FieldPropertyActivatorsRef)
            {
                SetterValueTypeDelegate<T> action = null;

                if (useCache)
                {
                    action = FieldPropertyActivatorsRef[fieldInfo] as SetterValueTypeDelegate<T>;
                }

                if (action == null)
                {
                    action = CreateFieldSetter<T, SetterValueTypeDelegate<T>>(fieldInfo, typeof (T).MakeByRefType());

                    if (useCache)
                    {
                        FieldPropertyActivatorsRef[fieldInfo] = action;
                    }
                }

                return action;
            }
        }

        /// <summary>
        /// Field counterpart of GetPropertySetter. A field declared on a struct is rejected by the
        /// builder, because a by-value target would receive only a copy.
        /// </summary>
        internal static SetterDelegate<T> GetFieldSetter<T>(
            FieldInfo fieldInfo,
            bool useCache)
            where T : class
        {
            lock (FieldPropertyActivators)
            {
                SetterDelegate<T> action = null;

                if (useCache)
                {
                    action = FieldPropertyActivators[fieldInfo] as SetterDelegate<T>;
                }

                if (action == null)
                {
                    action = CreateFieldSetter<T, SetterDelegate<T>>(fieldInfo, typeof (T));

                    if (useCache)
                    {
                        FieldPropertyActivators[fieldInfo] = action;
                    }
                }

                return action;
            }
        }

        /// <summary>
        /// Field counterpart of GetPropertyGetter, sharing the FieldPropertyGetters cache. For a
        /// static field the target argument is ignored.
        /// </summary>
        internal static GetterDelegate<TTarget, T> GetFieldGetter<TTarget, T>(
            FieldInfo fieldInfo,
            bool useCache)
        {
            lock (FieldPropertyGetters)
            {
                GetterDelegate<TTarget, T> func = null;

                if (useCache)
                {
                    func = FieldPropertyGetters[fieldInfo] as GetterDelegate<TTarget, T>;
                }

                if (func == null)
                {
                    func = CreateFieldGetter<TTarget, GetterDelegate<TTarget, T>>(fieldInfo, typeof (TTarget));

                    if (useCache)
                    {
                        FieldPropertyGetters[fieldInfo] = func;
                    }
                }

                return func;
            }
        }

        /// <summary>
        /// Method invokers taking the target by value, keyed by MethodInfo.
        /// </summary>
        private static readonly CacheCollection<MemberInfo, Delegate> MethodActivators =
            new CacheCollection<MemberInfo, Delegate>(5);

        /// <summary>
        /// Method invokers taking the target by ref, needed when a call on a struct must mutate the
        /// caller's value.
        /// </summary>
        private static readonly CacheCollection<MemberInfo, Delegate> MethodActivatorsRef =
            new CacheCollection<MemberInfo, Delegate>(5);

        /// <summary>
        /// Returns an invoker whose target is passed by ref and whose arguments come from an object
        /// array. Arguments for ref or out parameters are written back into that array after the
        /// call, and a void method yields null.
        /// </summary>
        internal static InvokeMethodValueTypeDelegate<TTarget> GetMethodInvokeValueDelegate<TTarget>(
            MethodInfo methodInfo,
            bool useCache)
        {
            lock (MethodActivatorsRef)
            {
                InvokeMethodValueTypeDelegate<TTarget> action = null;

                if (useCache)
                {
                    action = MethodActivatorsRef[methodInfo] as InvokeMethodValueTypeDelegate<TTarget>;
                }

                if (action == null)
                {
                    action =
                        CreateMethodInvoke<TTarget, InvokeMethodValueTypeDelegate<TTarget>>(
                            methodInfo,
                            typeof (TTarget).MakeByRefType());

                    if (useCache)
                    {
                        MethodActivatorsRef[methodInfo] = action;
                    }
                }

                return action;
            }
        }

        /// <summary>
        /// By-value invoker for reference-type targets. Asking for one on a method declared on a
        /// struct makes the builder throw InvalidOperationException.
        /// </summary>
        internal static InvokeMethodDelegate<TTarget> GetMethodInvokeDelegate<TTarget>(
            MethodInfo methodInfo,
            bool useCache)
            where TTarget : class
        {
            lock (MethodActivators)
            {
                InvokeMethodDelegate<TTarget> action = null;

                if (useCache)
                {
                    action = MethodActivators[methodInfo] as InvokeMethodDelegate<TTarget>;
                }

                if (action == null)
                {
                    action = CreateMethodInvoke<TTarget, InvokeMethodDelegate<TTarget>>(methodInfo, typeof (TTarget));

                    if (useCache)
                    {
                        MethodActivators[methodInfo] = action;
                    }
                }

                return action;
            }
        }

        /// <summary>
        /// Compiles a delegate of type T, with the same parameters as method, that calls method
        /// only while the object held by weakEventInfo is alive. On each call: if the reference
        /// field is null, return at once; otherwise read its Target and cast it to the original
        /// target's type. If that is null, call the clear method on weakEventInfo and return;
        /// otherwise invoke method on the live object. The compiled tree embeds weakEventInfo and
        /// the MethodInfo, not method's target.
        /// </summary>
        internal static T GetWeakMethod<T>(WeakEventInfo weakEventInfo, Delegate method)
        {
            var info = method.Method;
            // The runtime type of method's target, not the method's declaring type, is what the
            // weak target is cast to on each call.
            var type = method.Target.GetType();
            var labelTarget = Expression.Label();
            var constExpression = Expression.Constant(weakEventInfo);
            // A void method still gets an object-typed variable so the block has a value. Block
            // variables start at their default, so a skipped call yields default.
            var variableReturn =
                Expression.Variable(info.ReturnType == typeof (void)
                    ? typeof (object)
                    : info.ReturnType);
            Expression.Assign(variableReturn, Expression.Default(variableReturn.Type));

            var variable = Expression.Variable(type);
            // One lambda parameter per method parameter, in order. They are both the lambda's
            // signature and the call's arguments, so T must have matching parameter types.
            var instanceParameters = info.GetParameters().Select(parameter => Expression.Parameter(parameter.ParameterType)).ToArray();

            Expression expressionCall = Expression.Call(variable, info, instanceParameters);

            if (info.ReturnType != typeof (void))
            {
                expressionCall = Expression.Assign(variableReturn, expressionCall);
            }

            // Reads the field named by TargetFieldInfo from the constant; the Target property
            // lookup below reads it as a WeakReference.
            var methodTarget = Expression.Field(constExpression, WeakEventInfo.TargetFieldInfo);
            // Every branch jumps to labelTarget, after which the block's last expression,
            // variableReturn, becomes the delegate's value.
            return
                Expression.Lambda<T>(
                    Expression.Block(new[] {variableReturn},
                        Expression.IfThenElse(
                            Expression.Equal(methodTarget, Expression.Constant(null)),
                            Expression.Return(labelTarget),
                            Expression.Block(new[] {variable},
                                Expression.Assign(variable,
                                    Expression.Convert(Expression.Property(methodTarget, typeof (WeakReference).GetProperty("Target")),
                                        type)),
                                Expression.IfThenElse(
                                    Expression.Equal(variable, Expression.Constant(null)),
                                    Expression.Block(Expression.Call(constExpression, WeakEventInfo.ClearMethodInfo),
                                        Expression.Return(labelTarget)), // destroy method.
                                    Expression.Block(expressionCall, Expression.Return(labelTarget))))),
                            Expression.Label(labelTarget),
                            variableReturn), instanceParameters).Compile();
        }

        /// <summary>
        /// Builds the invoker body as one block: copy ref arguments out of args into locals, make
        /// the call, copy the locals back into args, then yield the result as object. targetType is
        /// either TTarget or ref TTarget and becomes the first lambda parameter, with args the
        /// second.
        /// </summary>
        private static TResult CreateMethodInvoke<TTarget, TResult>(MethodInfo methodInfo, Type targetType)
        {
            var dlgTarget = typeof (TTarget);
            var realTarget = methodInfo.DeclaringType;

            bool selfIsValueType = dlgTarget.IsValueType;
            bool realIsValueType = realTarget.IsValueType;

            // A struct method reached through a by-value, reference-typed target would run on an
            // unboxed copy, so the change could not reach the caller; only the by-ref variants may
            // do this.
            if(!targetType.IsByRef && realIsValueType && !selfIsValueType)
            {
                throw new InvalidOperationException(
                    "It is impossible to call method to value type passed is not a reference. Use the version of the method to pass a parameter by reference.");
            }

            // True when the method lives on a struct but the caller holds it as a reference type
            // such as object, so the call must go through an unboxed local that is reboxed
            // afterwards.
            bool exceptToChangeImplicitValue = realIsValueType && !selfIsValueType;

            var returnIsVoid = methodInfo.ReturnType == typeof (void);

            var targetExp = Expression.Parameter(targetType, "target");
            IList<ParameterExpression> localVariables;
            IList<Expression> assignRefParametersBefore, assignRefParametersAfter;
            ParameterExpression parameterExp;

            Expression[] expressions = GetParametersExpressionForMethod(methodInfo, out parameterExp, out localVariables,
                out assignRefParametersBefore, out assignRefParametersAfter);

            Expression expression;
            // Holds the boxed return value. It is declared in the outer block so both the bare
            // call and the struct path can write to it.
            var resultObjectVariable = Expression.Variable(typeof (object));
            localVariables.Add(resultObjectVariable);
            if (methodInfo.IsStatic)
            {
                // Static methods ignore the target argument entirely.
                expression = Expression.Call(null, methodInfo, expressions);
            }
            else
            {
                if (dlgTarget == realTarget)
                {
                    // On an exact type match the call is made straight on the target parameter,
                    // which for ref TTarget on a struct changes the caller's variable in place.
                    expression = Expression.Call(targetExp, methodInfo, expressions);
                }
                else
                {
                    if (exceptToChangeImplicitValue)
                    {
                        // Если метод у структуры вызывает другой метод структуры и ожидается возвращение структуры,
                        // то произойдет копирование структуры и изменение произойдет только у копии.
                        // Поэтому после вызова копия присваивается обратно в target.
                        var variable = Expression.Variable(realTarget);
                        localVariables.Add(variable);

                        Expression callExp = Expression.Call(variable, methodInfo, expressions);

                        if (!returnIsVoid)
                            callExp = Expression.Assign(resultObjectVariable, Expression.Convert(callExp, typeof (object)));

                        // Order matters: unbox into the local, call (storing the result when not
                        // void), then box the local back into the ref target. Without the last
                        // step the mutation would be lost with the copy.
                        expression = Expression.Block(
                            Expression.Assign(variable, Expression.Convert(targetExp, realTarget)),
                            callExp,
                            Expression.Assign(targetExp, Expression.Convert(variable, typeof (object))));
                    }
                    else
                    {
                        // Otherwise the target is cast to the declaring type before the call; a
                        // target of the wrong runtime type throws InvalidCastException when the
                        // delegate runs.
                        expression = Expression.Call(Expression.Convert(targetExp, realTarget), methodInfo, expressions);
                    }
                }
            }

            var insideBlock = new List<Expression>();

            // A void method leaves null as the result. Only a bare call still needs its result
            // captured; the struct path is a Block that already assigned it.
            if (returnIsVoid)
            {
                insideBlock.Add(Expression.Assign(resultObjectVariable, Expression.Constant(null)));
            }
            else if (expression is MethodCallExpression)
            {
                expression = Expression.Assign(resultObjectVariable, Expression.Convert(expression, typeof (object)));
            }

            // Example: for int Parse(string s, out int n) the block is n' = (int)args[1]; result =
            // (object)Parse((string)args[0], out n'); args[1] = (object)n'; result. Because of the
            // copy-in, even an out int slot must hold an int, since unboxing a null fails.
            insideBlock.AddRange(assignRefParametersBefore);
            insideBlock.Add(expression);
            insideBlock.AddRange(assignRefParametersAfter);
            insideBlock.Add(resultObjectVariable);

            // Every local, including the ref copies and the struct copy, is scoped to this block,
            // so each call starts with fresh ones.
            expression = Expression.Block(localVariables, insideBlock);

            // The extra Convert makes the body type match the delegate's object return type.
            return Expression.Lambda<TResult>(
                Expression.Convert(expression, typeof (object)),
                targetExp,
                parameterExp).Compile();
        }

        /// <summary>
        /// Compiles a (target, object value) delegate that casts value to the field type and
        /// assigns it. The readonly check comes first, so such fields are rejected before any type
        /// check. A null value for a value-typed field fails on the cast when the delegate runs.
        /// </summary>
        private static TResult CreateFieldSetter<TTarget, TResult>(FieldInfo fieldInfo, Type targetType)
        {
            if (fieldInfo.IsInitOnly)
            {
                throw new NotSupportedException(
                    "Read-only fields are not supported.");
            }

            var dlgTarget = typeof (TTarget);
            var realTarget = fieldInfo.DeclaringType;
            bool selfIsValueType = dlgTarget.IsValueType;
            bool realIsValueType = realTarget.IsValueType;

            if (!targetType.IsByRef && realIsValueType && !selfIsValueType)
            {
                throw new InvalidOperationException(
                    "It is impossible to assign a field to value type passed is not a reference. Use the version of the method to pass a parameter by reference.");
            }

            bool exceptToChangeImplicitValue = realIsValueType && !selfIsValueType;

            var targetExp = Expression.Parameter(targetType, "target");
            var valueExp = Expression.Parameter(typeof (object), "value");
            var valueCastExp = Expression.Convert(valueExp, fieldInfo.FieldType);

            Expression expression;
            // Static fields take no instance, so the target argument is unused.
            if (fieldInfo.IsStatic)
            {
                expression = Expression.Assign(Expression.Field(null, fieldInfo), valueCastExp);
            }
            else
            {
                if (dlgTarget != realTarget)
                {
                    if (exceptToChangeImplicitValue)
                    {
                        var variable = Expression.Variable(realTarget);
                        var assign = Expression.Assign(variable, Expression.Convert(targetExp, realTarget));
                        // Unbox into a local, set its field, then rebox into the ref target;
                        // without the final assignment the write would land on a discarded copy.
                        expression = Expression.Block(
                            new[] {variable},
                            assign,
                            Expression.Assign(Expression.Field(variable, fieldInfo), valueCastExp),
                            Expression.Assign(targetExp, Expression.Convert(variable, typeof (object))));
                    }
                    else
                    {
                        expression = Expression.Assign(
                            Expression.Field(Expression.Convert(targetExp, realTarget), fieldInfo),
                            valueCastExp);
                    }
                }
                else
                {
                    expression = Expression.Assign(Expression.Field(targetExp, fieldInfo), valueCastExp);
                }
            }

            return Expression.Lambda<TResult>(expression, targetExp, valueExp).Compile();
        }

        /// <summary>
        /// Builds a (target) -&gt; field value delegate with no cast on the result, so the field
        /// type must fit the delegate's return type. Unlike the setters, it makes no by-ref or
        /// struct checks, because a read from an unboxed copy still returns the right value.
        /// </summary>
        private static TResult CreateFieldGetter<TTarget, TResult>(FieldInfo fieldInfo, Type targetType)
        {
            var targetExp = Expression.Parameter(targetType, "target");

            MemberExpression exp;
            if (fieldInfo.IsStatic)
            {
                exp = Expression.Field(null, fieldInfo);
            }
            else
            {
                if (typeof (TTarget) != fieldInfo.DeclaringType)
                {
                    // A target typed as a base type or object is cast to the declaring type first;
                    // a wrong runtime type throws InvalidCastException when called.
                    exp = Expression.Field(Expression.Convert(targetExp, fieldInfo.DeclaringType), fieldInfo);
                }
                else
                {
                    exp = Expression.Field(targetExp, fieldInfo);
                }
            }

            return Expression.Lambda<TResult>(exp, targetExp).Compile();
        }

        /// <summary>
        /// Same shape as CreateFieldSetter, but the struct and by-ref check runs before the
        /// CanWrite check. Whether the property is static is read from its setter method.
        /// </summary>
        private static TResult CreatePropertySetter<TTarget, TResult>(PropertyInfo propertyInfo, Type targetType)
        {
            var dlgTarget = typeof (TTarget);
            var realTarget = propertyInfo.DeclaringType;

            var selfIsValueType = dlgTarget.IsValueType;
            var realIsValueType = realTarget.IsValueType;

            if (!targetType.IsByRef && realIsValueType && !selfIsValueType)
            {
                throw new InvalidOperationException(
                    "It is impossible to assign a property to value type passed is not a reference. Use the version of the method to pass a parameter by reference.");
            }

            bool exceptToChangeImplicitValue = realIsValueType && !selfIsValueType;

            if (!propertyInfo.CanWrite)
            {
                throw new ArgumentException(string.Format("Property {0} in type {1} not have setter.",
                    propertyInfo.PropertyType,
                    propertyInfo.DeclaringType));
            }

            var targetExp = Expression.Parameter(targetType, "target");
            var valueExp = Expression.Parameter(typeof (object), "value");
            var valueCastExp = Expression.Convert(valueExp, propertyInfo.PropertyType);

            Expression expression;
            // GetSetMethod(true) also finds non-public setters, so a property with a private
            // setter is handled like a public one here.
            if (propertyInfo.GetSetMethod(true).IsStatic)
            {
                expression = Expression.Assign(Expression.Property(null, propertyInfo), valueCastExp);
            }
            else
            {
                if (dlgTarget != realTarget)
                {
                    if (exceptToChangeImplicitValue)
                    {
                        var variable = Expression.Variable(realTarget);
                        var assign = Expression.Assign(variable, Expression.Convert(targetExp, realTarget));
                        // Same unbox, set, rebox sequence as the field setter, here going through
                        // the property setter on the local copy.
                        expression = Expression.Block(
                            new[] {variable},
                            assign,
                            Expression.Assign(Expression.Property(variable, propertyInfo), valueCastExp),
                            Expression.Assign(targetExp, Expression.Convert(variable, typeof (object))));
                    }
                    else
                    {
                        expression = Expression.Assign(
                            Expression.Property(Expression.Convert(targetExp, realTarget), propertyInfo),
                            valueCastExp);
                    }
                }
                else
                {
                    expression = Expression.Assign(Expression.Property(targetExp, propertyInfo), valueCastExp);
                }
            }

            return Expression.Lambda<TResult>(expression, targetExp, valueExp).Compile();
        }

        /// <summary>
        /// Checks CanRead first, then builds a (target) -&gt; property value delegate, casting the
        /// target to the declaring type when TTarget differs. A static getter, found with
        /// non-public lookup allowed, ignores the target.
        /// </summary>
        private static TResult CreatePropertyGetter<TTarget, TResult>(PropertyInfo propertyInfo, Type targetType)
        {
            if (!propertyInfo.CanRead)
            {
                throw new ArgumentException(string.Format("Property {0} in type {1} not have getter.",
                    propertyInfo.PropertyType,
                    propertyInfo.DeclaringType));
            }

            var targetExp = Expression.Parameter(targetType, "target");

            MemberExpression exp;
            if (propertyInfo.GetGetMethod(true).IsStatic)
            {
                exp = Expression.Property(null,
                    propertyInfo);
            }
            else
            {
                if (typeof (TTarget) != propertyInfo.DeclaringType)
                {
                    exp = Expression.Property(Expression.Convert(targetExp, propertyInfo.DeclaringType), propertyInfo);
                }
                else
                {
                    exp = Expression.Property(targetExp,
                        propertyInfo);
                }
            }

            return Expression.Lambda<TResult>(exp, targetExp).Compile();
        }

        /// <summary>
        /// Maps each constructor parameter i to (ParameterType)args[i] over one args parameter. No
        /// length check is built in, so an args array shorter than the parameter list throws
        /// IndexOutOfRangeException when the delegate runs.
        /// </summary>
        private static Expression[] GetParametersExpression(MethodBase methodBase,
            out ParameterExpression parameterExpression)
        {
            var parameters = methodBase.GetParameters();

            parameterExpression = Expression.Parameter(typeof (object[]), "args");

            Expression[] expressions = new Expression[parameters.Length];
            for (var index = 0; index < parameters.Length; index++)
            {
                var byIndex = Expression.Constant(index);
                Type type = parameters[index].ParameterType;

                var arrIndex = Expression.ArrayIndex(parameterExpression, byIndex);
                var convertExp = Expression.Convert(arrIndex, type);
                expressions[index] = convertExp;
            }

            return expressions;
        }

        /// <summary>
        /// Like GetParametersExpression, but for ref and out parameters, which cannot bind to a
        /// converted array element. For each one it adds a local of the element type, a copy-in
        /// from args and a copy-back that boxes the local into the same slot. The caller must put
        /// the copy-ins before the call and the copy-backs after it, and must declare the locals in
        /// the enclosing block.
        /// </summary>
        private static Expression[] GetParametersExpressionForMethod(MethodBase methodBase,
            out ParameterExpression parameterExpression,
            out IList<ParameterExpression> localVariables,
            out IList<Expression> assignRefParametersBefore,
            out IList<Expression> assignRefParametersAfter)
        {
            var parameters = methodBase.GetParameters();

            parameterExpression = Expression.Parameter(typeof(object[]), "args");
            localVariables = new List<ParameterExpression>();
            assignRefParametersAfter = new List<Expression>();
            assignRefParametersBefore = new List<Expression>();

            Expression[] expressions = new Expression[parameters.Length];
            for (var index = 0; index < parameters.Length; index++)
            {
                var byIndex = Expression.Constant(index);
                Type type = parameters[index].ParameterType;

                var arrIndex = Expression.ArrayIndex(parameterExpression, byIndex);

                if (type.IsByRef)
                {
                    var refVariable = Expression.Variable(type.GetElementType());
                    assignRefParametersBefore.Add(Expression.Assign(refVariable, Expression.Convert(arrIndex, refVariable.Type)));
                    localVariables.Add(refVariable);
                    expressions[index] = refVariable;
                    // ArrayAccess is used here rather than ArrayIndex because the slot is assigned
                    // to, and ArrayIndex is read-only.
                    assignRefParametersAfter.Add(Expression.Assign(Expression.ArrayAccess(parameterExpression, byIndex),
                        Expression.Convert(refVariable, typeof (object))));
                }
                else
                {
                    var convertExp = Expression.Convert(arrIndex, type);
                    expressions[index] = convertExp;
                }
            }

            return expressions;
        }
    }
}
