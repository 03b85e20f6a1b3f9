/*
 * A fluent builder for a request pipeline. Middleware steps are added by type, configuration
 * functions are chained, and Build resolves the pipeline through a service locator.
 */
using System;
using CommonServiceLocator;

namespace LanleVia.Click2CAD.Model.DirectInsertServices
{
    public interface IPipelineBuilder
    {
        IRequestPipeline Build<T>(IServiceLocator serviceLocator) where T : IRequestPipeline;

        IPipelineBuilder UseConfiguration(Func<IPipelineBuilder, IPipelineBuilder> configFunc);

        IPipelineBuilder UseMiddleware(Type type);

        IPipelineBuilder UseMiddleware<T>() where T : IRequestMiddleware;
    }
}
