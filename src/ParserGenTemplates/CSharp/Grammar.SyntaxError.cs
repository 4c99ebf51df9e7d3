#if($id)
throw new $exception(ErrorMessages.GetMessage($id));
#else
throw new $exception("$errmsg");
#end
