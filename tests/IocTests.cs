using Devart.Common.IoC;
using Xunit;

public class IocTests
{
    class Dependency { }

    class Service
    {
        public Service(Dependency dependency, IocServiceProvider provider)
        {
            Dependency = dependency;
            Provider = provider;
        }

        public Dependency Dependency { get; }
        public IocServiceProvider Provider { get; }
    }

    [Fact]
    public void ChildResolvesThroughParentAndItsOwnRegistrationShadowsTheParent()
    {
        var parent = new IocServiceProvider();
        var child = new IocServiceProvider(parent);
        var parentDependency = new Dependency();
        parent.Add(typeof(Dependency), parentDependency);
        parent.Add(typeof(Service), typeof(Service));

        var service = child.Resolve<Service>();

        // Built once, by the container holding the registration, with that container's services.
        Assert.Same(service, parent.Resolve<Service>());
        Assert.Same(parentDependency, service.Dependency);
        Assert.Same(parent, service.Provider);

        var childDependency = new Dependency();
        child.AddService(typeof(Dependency), childDependency);
        Assert.Same(childDependency, child.GetService<Dependency>());
        Assert.Same(parentDependency, parent.Resolve<Dependency>());
        Assert.Same(child, child.GetService<IocContainer>());
    }

    [Fact]
    public void UnregisteredServiceCannotBeResolved()
    {
        var provider = new IocServiceProvider(new IocServiceProvider());

        Assert.False(provider.CanResolve(typeof(Dependency)));
        Assert.Null(provider.TryResolve<Dependency>());
        Assert.Null(provider.GetService(typeof(Dependency)));
        Assert.Throws<System.InvalidOperationException>(() => provider.Resolve<Dependency>());
    }
}
