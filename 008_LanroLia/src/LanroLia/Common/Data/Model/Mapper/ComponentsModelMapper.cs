using AutoMapper;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace LanroLia.Common.Data.Model.Mapper
{
    /// <summary>
    /// Maps components' objects to one another through the AutoMapper configuration bound to it.
    /// </summary>
    public class ComponentsModelMapper
    {
        private IMapper _mapper;

        public ComponentsModelMapper BindAutoMappers(MapperConfiguration configuration)
        {
            _mapper = configuration.CreateMapper();
            return this;
        }

        /// <summary>
        /// Maps the source to T; a null source gives T's default.
        /// </summary>
        public T Map<T>(object source)
        {
            return source == null ? default : _mapper.Map<T>(source);
        }

        /// <summary>
        /// Maps each source to T; with skipNulls, null sources and null results are left out.
        /// </summary>
        public IEnumerable<T> MapItems<T>(IEnumerable sources, bool skipNulls)
        {
            var items = sources.Cast<object>().Select(Map<T>).ToList();
            return skipNulls ? items.Where(item => item != null).ToList() : items;
        }
    }
}
