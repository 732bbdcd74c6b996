/*
 * Sends DTMF tones on the call session selected at construction and accumulates the pressed
 * characters in KeypadNumber. The view reports a key's "ButtonDown" through KeyLongPressed, which
 * records the time, and its press through KeyPressed, which measures the time since then. "*" and
 * "#" send tones 10 and 11. Other keys send their digit, except a "0" held 500 ms or more, which
 * appends "+" and sends no tone.
 */
using System;
using BogheCore.Sip;
using BogheCore.Services;
using Infrastructure;
using Infrastructure.Global;
using Infrastructure.Services.Impl;
using Prism.Commands;
using Prism.Mvvm;

namespace CallModule.ViewModels
{
	public class CallKeypadViewModel : BindableBase
	{
		private readonly MyAVSession _session;

		private readonly ISoundService _soundService;

		/// <summary>
		/// Set only when KeyLongPressed receives "ButtonDown". Until then it holds DateTime's
		/// default value, so the elapsed time measured in KeyPressed is very large.
		/// </summary>
		private DateTime _buttonDownTimer;

		private const int longPressTimeMs = 500;

		private string _keypadNumber = string.Empty;

		public DelegateCommand<string> KeypadPressDelegateCommand { get; set; }

		public DelegateCommand<string> KeypadLongPressDelegateCommand { get; set; }

		public string KeypadNumber
		{
			get
			{
				return _keypadNumber;
			}
			set
			{
				SetProperty(ref _keypadNumber, value, "KeypadNumber");
			}
		}

		public CallKeypadViewModel()
		{
			_session = MyAVSessionManager.getSelectedSession();
			KeypadPressDelegateCommand = new DelegateCommand<string>(KeyPressed);
			KeypadLongPressDelegateCommand = new DelegateCommand<string>(KeyLongPressed);
			_soundService = Win32ServiceManager.SharedManager.SoundService;
			KeypadNumber = string.Empty;
		}

		private void KeyPressed(string number)
		{
			// The elapsed time is only consulted for "0". For example, a "0" released 600 ms after
			// its ButtonDown appends "+".
			TimeSpan timeSpan = DateTime.Now - _buttonDownTimer;
			if (number == "*")
			{
				_session.SendDTMF(10);
				_session.SendDtmfInfo(10);
				KeypadNumber += number;
			}
			else if (number == "#")
			{
				_session.SendDTMF(11);
				_session.SendDtmfInfo(11);
				KeypadNumber += number;
			}
			else if (timeSpan.TotalMilliseconds >= longPressTimeMs && number == "0")
			{
				KeypadNumber += "+";
			}
			else
			{
				// A key that does not parse leaves digit at 0, so tone 0 is sent.
				int.TryParse(number, out var digit);
				_session.SendDTMF(digit);
				_session.SendDtmfInfo(digit);
				KeypadNumber += number;
			}
		}

		private void KeyLongPressed(string action)
		{
			if (action.Equals("ButtonDown"))
			{
				_buttonDownTimer = DateTime.Now;
			}
		}
	}
}
