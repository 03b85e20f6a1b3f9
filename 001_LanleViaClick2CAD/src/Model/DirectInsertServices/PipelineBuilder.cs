/*
 * Collects middleware types in registration order. On Build, it creates each one through the
 * service locator and passes them, preceded by the token monitor, as constructor arguments to the
 * pipeline type. A middleware's constructor parameters are resolved from the locator by their
 * declared types.
 */
using CommonServiceLocator;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace LanleVia.Click2CAD.Model.DirectInsertServices
{
    public class PipelineBuilder : IPipelineBuilder
    {
        #region Fields
        
        private readonly List<Type> types = new List<Type>();

        #endregion

        #region Methods
        
        public IRequestPipeline Build<T>(IServiceLocator serviceLocator) where T : IRequestPipeline
        {
            var objects = 
                types.Select(t => CreateMiddleware(t, serviceLocator)).ToList();

            // The token monitor goes first because the argument array must match the pipeline's
            // constructor, for example RequestPipeline(ITokenMonitor, params
            // IRequestMiddleware[]).
            objects.Insert(0, serviceLocator.GetInstance<ITokenMonitor>());

            return (IRequestPipeline)Activator.CreateInstance(typeof(T), objects.ToArray());
        }

        public IPipelineBuilder UseConfiguration(Func<IPipelineBuilder, IPipelineBuilder> configFunc)
        {
            return configFunc(this);
        }

        public IPipelineBuilder UseMiddleware(Type type)
        {
            // The type is checked at registration, so a wrong type fails here and not later in
            // Build.
            if (!typeof(IRequestMiddleware).IsAssignableFrom(type))
            {
                throw new Exception("The specified type is not a valid middleware type.");
            }

            types.Add(type);
            return this;
        }

        public IPipelineBuilder UseMiddleware<T>() where T : IRequestMiddleware
        {
            return UseMiddleware(typeof(T));
        }

        private static IRequestMiddleware CreateMiddleware(Type type, IServiceLocator serviceLocator)
        {
            ConstructorInfo[] constructors = type.GetConstructors();
            // Only one set of parameters can be resolved, so a single public constructor is
            // required. A type with no public constructor makes First throw
            // InvalidOperationException.
            if (constructors.Length > 1)
            {
                throw new Exception("A middleware can have only one constructor.");
            }

            object[] args =
                constructors
                    .First()
                    .GetParameters()
                    .Select(t => serviceLocator.GetInstance(t.ParameterType))
                    .ToArray();

            // An empty argument list falls back to the parameterless constructor.
            return (IRequestMiddleware)(args.Any() ? Activator.CreateInstance(type, args) : Activator.CreateInstance(type));
        }

        #endregion
    }
}
