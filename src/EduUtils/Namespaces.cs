namespace EduUtils { }
namespace EduUtils.Animation { }
namespace EduUtils.Contest { }
namespace EduUtils.Result { }
